/*
 * Lets a level be typed in, and destroys itself in Awake on mobile platforms. onInputEnd stores
 * the typed number as "level", resets "sub_level" to 0, saves the user info, then resets the level
 * in Neuron and Controller. Its first child is hidden on refresh and shown when a level ends.
 */
using UnityEngine;
using UnityEngine.UI;


namespace PriroMex
{
    public class UserLevel : Singleton<UserLevel>
    {

        protected override void Awake()
        {
            base.Awake();
            if (Application.isMobilePlatform == true)
            {
                Destroy(gameObject);
            }
        }

        void Start()
        {

        }

        void Update()
        {

        }

        public void onInputEnd(InputField input)
        {
            // int.Parse throws FormatException on empty or non-numeric text, before any stored
            // value changes.
            int level = int.Parse(input.text);
            // Each key is removed before it is added again, so the new value replaces the stored
            // one.
            Singleton<DataBase>.instance.userInfoJson.Remove("level");
            Singleton<DataBase>.instance.userInfoJson.Add("level", level);

            Singleton<DataBase>.instance.userInfoJson.Remove("sub_level");
            Singleton<DataBase>.instance.userInfoJson.Add("sub_level", 0);

            Singleton<DataBase>.instance.SaveUserInfo();
            Neuron.ResetLevel();
            Controller.ResetLevelC();
        }

        protected override void OnRefresh(LevelInfo levelInfo)
        {
            base.OnRefresh(levelInfo);
            transform.GetChild(0).gameObject.SetActive(false);
        }

        protected override void OnLevelEnded(bool isWin)
        {
            base.OnLevelEnded(isWin);
            transform.GetChild(0).gameObject.SetActive(true);
        }

    }

}
