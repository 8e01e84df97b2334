/*
 * Shows and hides a settings overlay made of three CanvasGroups: the bar's own, a background and a
 * panel. Awake hides all three and turns off their input, then builds two tweens. Their callbacks
 * write the tweened value to the background's alpha and to the panel's uniform scale. Show makes
 * every group visible and clickable and plays both tweens forward. Clicking the background plays a
 * button sound, hides the groups again and plays the tweens backward. Show depends on the tweens
 * and panel group that Awake creates.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PriroMex
{
    public sealed class SettingsBar : Singleton<SettingsBar>
    {
        public CanvasGroup background;
        public Transform panel;

        CanvasGroup m_cg;

        protected override void Awake()
        {
            base.Awake();
            m_cg = GetComponent<CanvasGroup>();
            m_cg.alpha = 0;
            m_cg.blocksRaycasts = false;
            m_cg.interactable = false;
            m_backgroundAnimation = new Animatronic.Tween(5, Animatronic.Tween.EasingType.Spring, (x) =>
            {
                // Unity objects test false once destroyed, so this check keeps a still-running
                // tween from writing to a removed background.
                if (background)
                    background.alpha = x;
            });

            background.alpha = 0;
            background.interactable = false;
            background.blocksRaycasts = false;

            m_panelAnimation = new Animatronic.Tween(2, Animatronic.Tween.EasingType.MagicalSinus, (x) =>
            {
                if (panel)
                    panel.transform.localScale = new Vector3(x, x, x);
            });
            // The panel starts at zero scale and stays invisible until the tween writes a larger
            // value.
            panel.transform.localScale = Vector3.zero;
            m_panelCg = panel.GetComponent<CanvasGroup>();
            m_panelCg.alpha = 0;
            m_panelCg.interactable = false;
            m_panelCg.blocksRaycasts = false;

            // The background doubles as the close button. It must carry a Button component, or
            // GetComponent returns null and this line throws.
            background.GetComponent<Button>().onClick.AddListener(OnClickClose);
        }

        Animatronic.Tween m_backgroundAnimation;
        CanvasGroup m_panelCg;
        Animatronic.Tween m_panelAnimation;
        public void Show()
        {
            m_cg.alpha = 1;
            m_cg.blocksRaycasts = true;
            m_cg.interactable = true;
            m_backgroundAnimation.PlayForward(false);
            background.alpha = 1;
            background.interactable = true;
            background.blocksRaycasts = true;
            m_panelCg.alpha = 1;
            m_panelCg.interactable = true;
            m_panelCg.blocksRaycasts = true;
            m_panelAnimation.PlayForward(false);
        }

        /// <summary>
        /// Only the background's click is wired to this handler. It reverses each step of Show.
        /// </summary>
        void OnClickClose()
        {
            Singleton<Audio>.instance.PlayButton();
            m_cg.alpha = 0;
            m_cg.blocksRaycasts = false;
            m_cg.interactable = false;
            m_backgroundAnimation.PlayBackward(false);
            background.alpha = 0;
            background.interactable = false;
            background.blocksRaycasts = false;
            m_panelAnimation.PlayBackward(false);
        }

    }

}
