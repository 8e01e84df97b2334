/*
 * Moves a sprite around a closed track made of two vertical straights at x = ±ROAD_RADIUS joined
 * by a top and a bottom semicircle, each centred at ±Road.centerHeight. Subclasses keep the state
 * in direction, carPos and speed. They call OnUpdate once per frame and store the returned segment
 * in carPos themselves. The z euler angle doubles as the position parameter on the arcs: 0 is the
 * left side, ±180 the right.
 */
using UnityEngine;

namespace PriroMex
{
	public abstract class MoveAble<T> : Singleton<T>
		where T : MoveAble<T>
	{
		/// <summary>
		/// 顺时针逆时针 默认顺时针
		/// </summary>
		protected MoveDirection direction = MoveDirection.CW;
		protected CarPosition carPos = CarPosition.LEFT;
        protected int speed = 400;
		/// <summary>
		/// Moves the object one frame along its current segment and returns the segment it is on
		/// afterwards, without changing carPos itself.
		/// </summary>
		protected CarPosition OnUpdate()
		{
			Vector3 localPos = gameObject.transform.localPosition;
			// Rounded down to whole units: speed 400 at 0.016 s per frame gives 6.4, so the object
			// moves 6.
			float distance = Mathf.Floor(speed * Time.deltaTime);
			Vector3 localEuler = transform.localEulerAngles;
			CarPosition origin = carPos;

            // Child 0 is flipped 180° when moving counter-clockwise so the sprite faces its
            // direction of travel.
            if (direction == MoveDirection.CW)
                transform.GetChild(0).localEulerAngles = new Vector3(0, 0, 0);
            else
                transform.GetChild(0).localEulerAngles = new Vector3(0, 0, 180);
			
			if (carPos == CarPosition.LEFT)
			{
				localEuler = new Vector3(0, 0, 0);
				if (direction == MoveDirection.CW)
				{
					localPos = new Vector3(localPos.x, localPos.y + distance, localPos.z);
				}
				else
				{
					localPos = new Vector3(localPos.x, localPos.y - distance, localPos.z);
				}
			}
			if (carPos == CarPosition.RIGHT)
			{
				localEuler = new Vector3(0, 0, -180);
				if (direction == MoveDirection.CW)
				{
					localPos = new Vector3(localPos.x, localPos.y - distance, localPos.z);
				}
				else
				{
					localPos = new Vector3(localPos.x, localPos.y + distance, localPos.z);
				}
			}
            if (carPos == CarPosition.TOP || carPos == CarPosition.BOTTOM)
            {
                //直径500 周长=500*PI=1570.7964
                float degree = distance / 1570.7964f * 360;
                if (direction == MoveDirection.CW)
                {
                    localEuler = new Vector3(localEuler.x, localEuler.y, localEuler.z - degree);
                }
                else
                {
                    localEuler = new Vector3(localEuler.x, localEuler.y, localEuler.z + degree);
                }
                // Adding PI maps euler 0 to the point (-250, 0) and ±180 to (250, 0), matching the
                // left and right straights.
                float angle = Mathf.PI + (localEuler.z / 180 * Mathf.PI);
                float newX = Mathf.Cos(angle) * GameConfig.ROAD_RADIUS;
                float newY = Mathf.Sin(angle) * GameConfig.ROAD_RADIUS;
                if (carPos == CarPosition.TOP)
                    newY += Singleton<Road>.instance.centerHeight;
                else newY -= Singleton<Road>.instance.centerHeight;
                localPos = new Vector3(newX, newY);
                // With a zero centre height there is no straight, so this hand-off is skipped and
                // the checks below move the object directly from one arc to the other.
                if (Singleton<Road>.instance.centerHeight > 0)
                {
                    if (localPos.y < Singleton<Road>.instance.centerHeight && carPos == CarPosition.TOP)
                    {
                        if (direction == MoveDirection.CW) origin = CarPosition.RIGHT;
                        else origin = CarPosition.LEFT;
                    }
                    if (localPos.y > -Singleton<Road>.instance.centerHeight && carPos == CarPosition.BOTTOM)
                    {
                        if (direction == MoveDirection.CW) origin = CarPosition.LEFT;
                        else origin = CarPosition.RIGHT;
                    }
                }
            }
			// Snapping y to the junction keeps the arc starting exactly where the straight ended,
			// since the straights set euler to 0 or -180 before the arc begins.
			if (localPos.y > Singleton<Road>.instance.centerHeight && carPos != CarPosition.TOP)
			{
				origin = CarPosition.TOP;
                localPos.y = Singleton<Road>.instance.centerHeight;
			}
			if (localPos.y < -Singleton<Road>.instance.centerHeight && carPos != CarPosition.BOTTOM)
			{
				origin = CarPosition.BOTTOM;
                localPos.y = -Singleton<Road>.instance.centerHeight;
			}

            transform.localPosition = localPos;
            transform.localEulerAngles = localEuler;
			return origin;
		}
	}
}
