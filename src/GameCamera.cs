/*
 * Sets the attached camera's orthographic size from the screen aspect. Ratios above 1.8, such as
 * 2340/1080 ≈ 2.17, get 720, and others, such as 1920/1080 ≈ 1.78, get 640.
 */
using UnityEngine;

namespace PriroMex
{
    public class GameCamera : MonoBehaviour 
    {
        void Awake()
        {
            var gameCamera = this.gameObject.GetComponent<Camera>();

            float phoneScale = (float)Screen.height / Screen.width;
            if (phoneScale > 1.8)
            {
                gameCamera.orthographicSize = 720;
            }
            else
            {
                gameCamera.orthographicSize = 640;
            }
        }
    }
}//namespace PriroMex
