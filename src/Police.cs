/*
 * Drives the police car round the same track as the player and reverses its direction at
 * randomised intervals. The sublevel cycle runs in this order: OnSubLevelReadyToStart adds the
 * sublevel to maxTurn and starts Reborn, which resets and shows the car. OnSubLevelStarted then
 * sets speeds, draws the first turn interval and starts running, and OnSubLevelEnded stops it.
 * ReliveRePos and Relive together move the car to the opposite side of the track and resume it
 * after a short pause.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace PriroMex
{
	public class Police : MoveAble<Police>
	{
		public Car policeCar;
		private bool isRun;
		private int curTurn;
		private int maxTurn;
		private float minBase;
		private float turnSpeed;
        
		void Start()
		{
		}

        /// <summary>
        /// No turn can happen until RandomTurnSpeed replaces this value.
        /// </summary>
        float turnCountdown = float.MaxValue;

		void Update()
		{
            if (isRun)
            {
                CarPosition newPos = OnUpdate();

                carPos = newPos;
                turnCountdown -= Time.deltaTime;
                if (turnCountdown < 0)
                {
                    RandomTurnSpeed();

                    if (direction == MoveDirection.CW) direction = MoveDirection.CCW;
                    else direction = MoveDirection.CW;
                }
            }
		}

        public override int GetPriority()
        {
            return 1;
        }

		protected override void OnInitialize()
		{
			policeCar.gameObject.SetActive(false);
			Reset();
		}

        protected override void OnShowSelectCar()
        {
            base.OnShowSelectCar();
            policeCar.gameObject.SetActive(false);
        }

		protected override void OnReadyToStart()
		{
			base.OnReadyToStart();
		}

		protected override void OnRefresh(LevelInfo level)
		{
			base.OnRefresh(level);
			maxTurn = level.max_turn;
			minBase = level.min_base;
		}

		protected override void OnLevelEnded(bool isWin)
		{
			base.OnLevelEnded(isWin);
		}

		protected override void OnLevelStarted()
		{
			base.OnLevelStarted();
		}

		protected override void OnSubLevelEnded(bool isWin)
		{
			base.OnSubLevelEnded(isWin);
			isRun = false;
		}

		protected override void OnSubLevelReadyToStart(int lv)
		{
			// Accumulates until OnRefresh resets it: with max_turn 3, sublevels 1 and 2 give 4 and
			// then 6.
			maxTurn += lv;
			base.OnSubLevelReadyToStart(lv);
            StartCoroutine(Reborn(lv == 0));
		}

		IEnumerator Reborn(bool isFirst)
		{
			policeCar.gameObject.SetActive(false);
			// The car stays hidden for 1.5 s before every sublevel except the first.
			if(!isFirst)
			{
				yield return new WaitForSeconds(1.5f);
			}
            Reset();
			policeCar.gameObject.SetActive(true);
		}

		protected override void OnSubLevelStarted(int lv)
		{
			base.OnSubLevelStarted(lv);
			// Speed compounds per sublevel: a rate of 1.05 at lv 2 gives 1.1025, so a level speed
			// of 400 becomes 441.
			float speedRate = Mathf.Pow(Singleton<DataBase>.instance.baseInfo.speedRate, lv);
			speed = Mathf.FloorToInt(Neuron.GetCurrentLevel().speed * speedRate);
			curTurn = 0;
			turnSpeed = Neuron.GetCurrentLevel().ori_speed * speedRate;
			RandomTurnSpeed();
			isRun = true;
		}
        
        private void Reset()
		{
            // Places the car at the right-hand point of the track with euler 180, which OnUpdate
            // maps back to the same point. Without straights it starts on the bottom arc.
            gameObject.transform.localPosition = new Vector3(GameConfig.ROAD_RADIUS, 0);
            gameObject.transform.localEulerAngles = new Vector3(0, 0, 180);
            direction = MoveDirection.CW;
            if (Singleton<Road>.instance.centerNum > 0)
                carPos = CarPosition.RIGHT;
            else carPos = CarPosition.BOTTOM;
			isRun = false;
        }

        /// <summary>
        /// Counts this turn and sets the time until the next reversal. Up to maxTurn, the base
        /// duration is drawn between minBase * minRate^(turn-1) and maxList[turn-1], where the last
        /// entry is reused past the list's end. After that it is fixed at 5. For example, minBase
        /// 2, minRate 0.9 and turn 2 give 1.8; with max 4 and a random value of 0.5 that is 2.9,
        /// and a turnSpeed of 1.45 gives 2 s.
        /// </summary>
        private void RandomTurnSpeed()
        {
            curTurn++;
            float duration;
            if (curTurn > maxTurn) duration = 5;
            else
            {
                float minTurnSpeed = minBase * Mathf.Pow(Singleton<DataBase>.instance.baseInfo.minRate, (curTurn - 1));
                List<float> lst = Singleton<DataBase>.instance.baseInfo.maxList;
                int idx = curTurn - 1;
                if (curTurn > lst.Count) idx = lst.Count - 1;
                float maxTurnSpeed = lst[idx];

                duration = minTurnSpeed + (maxTurnSpeed - minTurnSpeed) * Random.value;
            }
            // On level 1 the first reversal comes almost at once and the second shows the tap hint
            // animation.
            if (Neuron.GetCurrentLevel() == 1)
            {
                if (curTurn == 1) duration = 0.3f;
                else if (curTurn == 2) TapToTurn.instance.ShowAnim();
            }
            turnCountdown = duration / turnSpeed;
			
        }

        public void ReliveRePos()
        {
            Vector3 oldPos = gameObject.transform.localPosition;
            Vector3 oldEuler = gameObject.transform.localEulerAngles;
            // Reflecting through the origin maps the symmetric track onto itself. Subtracting 180
            // from the angle and swapping the segment keep OnUpdate's geometry consistent.
            gameObject.transform.localPosition = new Vector3(-oldPos.x, -oldPos.y, 0);
            gameObject.transform.localEulerAngles = new Vector3(0, 0, oldEuler.z - 180);
            if (carPos == CarPosition.LEFT)
                carPos = CarPosition.RIGHT;
            else if (carPos == CarPosition.RIGHT)
                carPos = CarPosition.LEFT;
            else if (carPos == CarPosition.TOP)
                carPos = CarPosition.BOTTOM;
            else if (carPos == CarPosition.BOTTOM)
                carPos = CarPosition.TOP;
            if (direction == MoveDirection.CW)
                direction = MoveDirection.CCW;
            else direction = MoveDirection.CW;
            // The collider stays off until RelivePolice turns it back on 0.1 s after Relive.
            GetComponentInChildren<BoxCollider2D>().enabled = false;
        }

        public void Relive()
        {
            StartCoroutine(RelivePolice());
        }

        IEnumerator RelivePolice()
        {
            yield return new WaitForSeconds(0.1f);
            GetComponentInChildren<BoxCollider2D>().enabled = true;
            isRun = true;
		}
    }
}
