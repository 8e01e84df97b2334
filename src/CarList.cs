/*
 * Drives the car selection screen: the arrows cycle a 1-based index through
 * DataBase.instance.carDatas, and each change rebuilds the preview model under carTransfrom. Each
 * change also decides whether the shown car can be started or still needs video views or level
 * progress. The index is persisted under LAST_SELECT_CAR_IDX, so Awake restores it before
 * OnShowSelectCar first calls LoadCarView. Rewarded videos and won levels can unlock a car; the
 * selection then switches to it and its id goes into unlockCarID, so the next RefreshUI shows the
 * NEW badge and confetti once. The start button passes willSelectCarID to
 * Controller.SelectCarToStart.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PriroMex
{
    public class CarList : Singleton<CarList>
    {
        public Text carName;
        public Button leftArrow;
        public Button rightArrow;
        public Button startBtn;
        public Text starText;

        public Button videoBtn;
        public Button levelBtn;
        public Text videoCountText;
        public Text levelCountText;

        public Transform carTransfrom;

        /// <summary>
        /// Storage key for the last selected 1-based car index, read and written through
        /// Data.LoadInt and Data.SaveInt.
        /// </summary>
        public const string LAST_SELECT_CAR_IDX = "TEFTVF9TRUxFQ1RfQ0FSX0lEWA==";

        private CanvasGroup mainCanvasGroup;
        /// <summary>
        /// CarId of a just-unlocked car, or 0 for none; RefreshUI shows the NEW marker when the
        /// displayed car matches it and then resets it to 0.
        /// </summary>
        private int unlockCarID = 0;
        /// <summary>
        /// CarId handed to Controller.SelectCarToStart. Only RefreshUI sets it, and only when the
        /// shown car is playable, so after browsing to a locked car it still holds the last
        /// playable car shown.
        /// </summary>
        private int willSelectCarID = 1;
        /// <summary>
        /// 1-based index into carDatas (GetCarDataByIdx receives selectCarID - 1), kept between 1
        /// and carDatas.Length by the arrow wrap-around.
        /// </summary>
        private int selectCarID = 1;

        protected override void Awake()
        {
            base.Awake();

            // The three buttons stay hidden until RefreshUI decides which one fits the shown car.
            startBtn.gameObject.SetActive(false);
            videoBtn.gameObject.SetActive(false);
            levelBtn.gameObject.SetActive(false);

            mainCanvasGroup = GetComponent<CanvasGroup>();

            // Falls back to 1, the first car, when nothing is stored.
            selectCarID = Data.LoadInt(LAST_SELECT_CAR_IDX, 1);
        }

        private void Start()
        {
            leftArrow.onClick.AddListener(OnClickLeft);
            rightArrow.onClick.AddListener(OnClickRight);
            startBtn.onClick.AddListener(OnClickStart);
            videoBtn.onClick.AddListener(OnClickVideo);
            levelBtn.onClick.AddListener(OnClickLevel);

            starText.text = Translator.Translate("START");
        }

        public void OnClickLeft()
        {
            selectCarID--;
            // Wraps from the first car to the last: with 5 cars, 1 drops to 0 and becomes 5.
            if (selectCarID == 0)
            {
                selectCarID = DataBase.instance.carDatas.Length;
            }

            LoadCarView();
            Audio.instance.PlayButton();
            Device.Vibrate(GameConfig.VIBRATION_ON_CHANGE_CAR, true);
            Data.SaveInt(LAST_SELECT_CAR_IDX, selectCarID);
        }

        public void OnClickRight()
        {
            selectCarID++;
            // Wraps past the last car back to the first: with 5 cars, 6 becomes 1.
            if (selectCarID == DataBase.instance.carDatas.Length + 1)
            {
                selectCarID = 1;
            }

            LoadCarView();
            Audio.instance.PlayButton();
            Device.Vibrate(GameConfig.VIBRATION_ON_CHANGE_CAR, true);
            Data.SaveInt(LAST_SELECT_CAR_IDX, selectCarID);
        }

        public void OnClickStart()
        {
            // Hides the selection screen and stops it from taking input before the game starts
            // with the chosen car.
            mainCanvasGroup.alpha = 0;
            mainCanvasGroup.interactable = false;
            mainCanvasGroup.blocksRaycasts = false;
            Controller.SelectCarToStart(willSelectCarID);

            // Removes the preview model so it does not stay in the scene during play;
            // OnShowSelectCar rebuilds it through LoadCarView.
            if (carTransfrom.childCount > 0)
            {
                Destroy(carTransfrom.GetChild(0).gameObject);
            }

            Audio.instance.PlayButton();
        }

        public void OnClickVideo()
        {
            // The flag passed to the callback reports whether the video finished; a view is
            // counted only then.
            Ads.instance.ShowRewardedVideo((bool completed) =>
            {
                if (completed)
                {
                    // Total of completed car videos. Each video-unlock car (unlock == 2) whose
                    // required count equals the new total becomes the selection. Example: with
                    // cars needing 3 and 5 views, the third video selects the first one.
                    int count = Data.LoadInt(DataBase.CAR_VIDEO_COUNT_KEY);
                    count++;
                    Data.SaveInt(DataBase.CAR_VIDEO_COUNT_KEY, count);
                    CarData[] cars = DataBase.instance.carDatas;
                    for (int i = 0; i < cars.Length; i++)
                    {
                        if (cars[i].unlock == 2)
                        {
                            if (cars[i].count == count)
                            {
                                unlockCarID = cars[i].CarId;
                                selectCarID = i + 1;
                                Data.SaveInt(LAST_SELECT_CAR_IDX, selectCarID);
                            }
                        }
                    }
                    // Reloads the view so the counter, the buttons and any NEW badge reflect the
                    // new count.
                    LoadCarView();
                }
            });
        }

        public void OnClickLevel()
        {

        }

        private void Update()
        {

        }

        protected override void OnInitialize() { }

        /// <summary>
        /// Each time the selection screen opens, the preview is rebuilt and the canvas is made
        /// visible and interactive again, undoing OnClickStart.
        /// </summary>
        protected override void OnShowSelectCar()
        {
            base.OnShowSelectCar();

            LoadCarView();
            mainCanvasGroup.alpha = 1;
            mainCanvasGroup.interactable = true;
            mainCanvasGroup.blocksRaycasts = true;
        }

        private void LoadCarView()
        {
            // The car's prefab is loaded from Resources using its item path.
            CarData data = DataBase.instance.GetCarDataByIdx(selectCarID - 1);

            // Destroy takes effect only at the end of the frame, so child 0 is still the previous
            // model here while the new one is appended after it.
            GameObject go = Instantiate(Resources.Load<GameObject>(data.item));
            if (carTransfrom.childCount > 0)
            {
                Destroy(carTransfrom.GetChild(0).gameObject);
            }
            go.transform.SetParent(carTransfrom);

            // Resets the local transform so the model sits at the anchor's origin at unit scale.
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;

            carName.text = Translator.Translate(data.name);

            RefreshUI();
        }

        /// <summary>
        /// Writes the player's progress toward the shown car into the "cars" object of
        /// userInfoJson, then compares it with the car's required count. That comparison chooses
        /// between the start button and the video or level unlock button.
        /// </summary>
        private void RefreshUI()
        {
            CarData data = DataBase.instance.GetCarDataByIdx(selectCarID - 1);

            var userInfoJSON = DataBase.instance.userInfoJson;

            var carsJSON = userInfoJSON.GetValue("cars").Obj;

            int level = (int)userInfoJSON.GetNumber("level");
            string carKey = data.CarId.ToString();
            // Level-unlock cars (1) record the current level minus one; video-unlock cars (2)
            // record the stored video count; free cars (0) are not written.
            if (data.unlock == 1)
            {
                // The key is removed before Add so an existing entry is replaced.
                carsJSON.Remove(carKey);
                carsJSON.Add(carKey, level - 1);
            }
            else if (data.unlock == 2)
            {
                int count = Data.LoadInt(DataBase.CAR_VIDEO_COUNT_KEY);
                carsJSON.Remove(carKey);
                carsJSON.Add(carKey, count);
            }

            int progress = (int)carsJSON.GetNumber(carKey);

            // Playable when free or when progress has reached the requirement. Example: count 10
            // at level 11 gives progress 10, so Start appears; at level 8 the level button shows
            // 7/10.
            if (data.unlock == 0
                || data.count <= progress)
            {
                videoBtn.gameObject.SetActive(false);
                levelBtn.gameObject.SetActive(false);
                startBtn.gameObject.SetActive(true);
                willSelectCarID = data.CarId;
            }
            else
            {
                startBtn.gameObject.SetActive(false);

                if (data.unlock == 1)
                {
                    videoBtn.gameObject.SetActive(false);
                    levelBtn.gameObject.SetActive(true);
                    levelCountText.text = (level - 1) + "/" + data.count;
                }
                else if (data.unlock == 2)
                {
                    // When no rewarded video is ready, the video button stays visible but is
                    // dimmed to 0.6 alpha and cannot be pressed.
                    if (Ads.instance.HasRewardedVideo() == false)
                    {
                        videoBtn.interactable = false;
                        videoBtn.GetComponent<CanvasGroup>().alpha = 0.6f;
                    }
                    else
                    {
                        videoBtn.interactable = true;
                        videoBtn.GetComponent<CanvasGroup>().alpha = 1.0f;
                    }
                    videoBtn.gameObject.SetActive(true);
                    levelBtn.gameObject.SetActive(false);
                    videoCountText.text = progress + "/" + data.count;
                }
            }

            // unlockCarID is cleared after the badge and effect play, so revisiting the car later
            // shows no badge.
            if (data.CarId == unlockCarID)
            {
                transform.Find("NEW").gameObject.SetActive(true);
                unlockCarID = 0;
                Confetti.instance.ShowNewCarEffect();
            }
            else
            {
                transform.Find("NEW").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// After a win, any level-unlock car whose count equals the current level becomes the
        /// selection and is flagged as newly unlocked.
        /// </summary>
        protected override void OnLevelEnded(bool win)
        {
            base.OnLevelEnded(win);

            if (win)
            {
                CarData[] cars = DataBase.instance.carDatas;
                for (int i = 0; i < cars.Length; i++)
                {
                    if (cars[i].unlock == 1)
                    {
                        if (cars[i].count == (int)Neuron.GetCurrentLevel())
                        {
                            unlockCarID = cars[i].CarId;
                            selectCarID = i + 1;
                            Data.SaveInt(LAST_SELECT_CAR_IDX, selectCarID);
                        }
                    }
                }
            }
        }
    }
}
