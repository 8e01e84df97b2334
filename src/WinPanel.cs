/*
 * Win screen. On a won level it resets its decorations and fades in through a tween that writes
 * its CanvasGroup alpha. It also enables input and starts the Animator at "Blend Tree" with
 * ShowWin set. When the animator leaves "WinAnimation", WinAnimatorState calls AnimFinish, which
 * clears ShowWin and shows confetti. Showing car selection fades the panel out and disables its
 * input. A lost level leaves the panel unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PriroMex
{
    public class WinPanel : Singleton<WinPanel>
    {
        public Transform left;
        public Transform right;
        public Transform center;
        public Transform mask;
        Animatronic.Tween m_animation;
        CanvasGroup m_cg;
        protected override void Awake()
        {
            base.Awake();
            m_cg = GetComponent<CanvasGroup>();
            m_animation = new Animatronic.Tween(10, Animatronic.Tween.EasingType.Spring, OnChangeAlpha);

        }

        void Start()
        {

        }

        void Update()
        {

        }

        public override int GetPriority()
        {
            return 2000;
        }

        protected override void OnShowSelectCar()
        {
            base.OnShowSelectCar();
            m_cg.blocksRaycasts = false;
            m_cg.interactable = false;
            m_animation.PlayBackward(false);
        }

        protected override void OnLevelEnded(bool isWin)
        {
            base.OnLevelEnded(isWin);
            if (isWin == true)
            {
                // The pieces return to a fixed start pose before each play: no rotation on either
                // side, the center at double size, and the mask 200 units to the left.
                left.localEulerAngles = Vector3.zero;
                right.localEulerAngles = Vector3.zero;
                center.localScale = Vector3.one * 2.0f;
                mask.localPosition = new Vector3(-200.0f, 0.0f, 0.0f);
                m_animation.PlayForward(false);
                m_cg.blocksRaycasts = true;
                m_cg.interactable = true;
                Animator animator = GetComponent<Animator>();
                animator.SetBool("ShowWin", true);
                animator.Play("Blend Tree");
            }
        }

        public void AnimFinish()
        {
            GetComponent<Animator>().SetBool("ShowWin", false);
            Singleton<Confetti>.instance.ShowWinEffect();
        }

        public void OnChangeAlpha(float alpha)
        {
            if (m_cg != null)
                m_cg.alpha = alpha;
        }
    }
}
