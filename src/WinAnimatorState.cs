/*
 * Animator state callback that ends the win sequence. Leaving "Blend Tree" clears the ShowWin
 * flag, and leaving "WinAnimation" calls WinPanel.AnimFinish.
 */
using UnityEngine.UI;
using UnityEngine;

namespace PriroMex
{
    public class WinAnimatorState : StateMachineBehaviour
    {

        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (stateInfo.IsName("Blend Tree"))
            {
                animator.SetBool("ShowWin", false);
            }
            if (stateInfo.IsName("WinAnimation"))
            {
                Singleton<WinPanel>.instance.AnimFinish();
            }
        }

    }
}
