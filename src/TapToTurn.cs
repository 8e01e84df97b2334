/*
 * Prompt object that starts hidden and appears when ShowAnim is called. After the base handlers
 * run, it hides itself again on a tap or when a sub-level ends.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PriroMex
{
    public class TapToTurn : Singleton<TapToTurn>
    {
        void Start()
        {
            gameObject.SetActive(false);
        }

        void Update()
        {

        }

        protected override void OnTap(Vector2 screenPosition)
        {
            base.OnTap(screenPosition);
            gameObject.SetActive(false);
        }

        protected override void OnSubLevelEnded(bool isWin)
        {
            base.OnSubLevelEnded(isWin);
            gameObject.SetActive(false);
        }

        public void ShowAnim()
        {
            gameObject.SetActive(true);
        }

    }
}
