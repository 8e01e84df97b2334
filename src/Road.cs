/*
 * Builds the decorative road frame around the play area for each sub-level and tints it with the
 * selected car's color, or with a rainbow look once the saved win streak reaches
 * GameConfig.RAIN_BOW_COUNT. Lifecycle hooks from the Singleton base drive it:
 * OnSubLevelReadyToStart calls RefreshColors, then GetBackground, then slides the live road in,
 * and OnSubLevelStarted then lays out the temp road with GetFrontBg. RefreshColors must run before
 * GetBackground, because it decides which child images the private image fields point to.
 * RefreshRoadArea trims the edge images as road pieces report what they cover, and background
 * coroutines spawn short-lived fish on the current front.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

namespace PriroMex
{
    public class Road : Singleton<Road>
    {
        /// <summary>
        /// Root of the road the player sees; OnSubLevelReadyToStart moves and scales it.
        /// </summary>
        public Transform gameRoad;
        public Transform back;
        /// <summary>
        /// Alternative front frames, and only fronts[frontIndex] is active. Each one needs children
        /// named "top", "center" and "bottom", and "center" needs a SpriteRenderer.
        /// </summary>
        public Transform[] fronts;
        public Transform tempRoad;
        public Transform tempBack;
        /// <summary>
        /// Indexed with the same frontIndex that was chosen over fronts, so it needs at least as
        /// many entries as fronts.
        /// </summary>
        public Transform[] tempFronts;
        /// <summary>
        /// Holds the frame sprites "top", "left", "right" and "bottom", plus rainbow versions with
        /// an "R" suffix. GetFrontBg shows one set and RefreshColors tints both.
        /// </summary>
        public Transform tempFill;

        /// <summary>
        /// UI side strips that GetBackground places at plus or minus ROAD_RADIUS.
        /// </summary>
        public RectTransform Left;
        public RectTransform Right;
        /// <summary>
        /// Each of these corner containers has a "rainbow" child and a "normal" child, and
        /// RefreshColors activates exactly one of them.
        /// </summary>
        public RectTransform TL;
        public RectTransform TR;
        public RectTransform BL;
        public RectTransform BR;
        /// <summary>
        /// Side edge containers. GetBackground gives their offsets a base inset, and
        /// RefreshRoadArea adjusts those offsets for each piece.
        /// </summary>
        public RectTransform LT;
        public RectTransform LB;
        public RectTransform RT;
        public RectTransform RB;

        /// <summary>
        /// Template for Gen1 clones. Each clone is activated, so the template itself may stay
        /// inactive.
        /// </summary>
        public GameObject fish1;
        public GameObject fish2;

        /// <summary>
        /// Points at the active child that RefreshColors chose, and is null until RefreshColors
        /// first runs.
        /// </summary>
        private RectTransform topLeftImage;
        private RectTransform topRightImage;
        private RectTransform bottomLeftImage;
        private RectTransform bottomRightImage;

        private RectTransform leftTopImage;
        private RectTransform leftBottomImage;
        private RectTransform rightTopImage;
        private RectTransform rightBottomImage;

        /// <summary>
        /// Center row count from the last GetBackground call. OnSubLevelStarted reuses it for the
        /// temp road.
        /// </summary>
        public int centerNum;
        /// <summary>
        /// Equals centerNum * 30, which is half the height of the side strips, for example 90 for
        /// three rows.
        /// </summary>
        public int centerHeight;
        /// <summary>
        /// Consecutive wins. Start loads it, OnLevelEnded updates it, and it is compared with
        /// RAIN_BOW_COUNT.
        /// </summary>
        int continueWinCount = 0;
        /// <summary>
        /// Set by GetBackground, then read by GetFrontBg and both fish coroutines.
        /// </summary>
        int frontIndex;

        /// <summary>
        /// The saved streak is loaded before any layout runs. Four Gen1 loops and two Gen2 loops
        /// run at once, and each loop waits for its fish to be destroyed before it spawns another,
        /// so at most four fish1 and two fish2 clones exist together.
        /// </summary>
        void Start()
        {
            continueWinCount = Data.LoadInt(DataBase.WIN_GAME_COUNT, 0);
            StartCoroutine(Gen1());
            StartCoroutine(Gen1());
            StartCoroutine(Gen1());
            StartCoroutine(Gen1());

            StartCoroutine(Gen2());
            StartCoroutine(Gen2());
        }

        void Update()
        {

        }


        /// <summary>
        /// Endless loop that shows one fish1 at a time on the current front, choosing its top or
        /// bottom part with even odds.
        /// </summary>
        IEnumerator Gen1()
        {
            while (true)
            {
                // Random.value lies in [0, 1], so each pass first waits up to one second.
                float delay = UnityEngine.Random.value;
                yield return new WaitForSeconds(delay);
                // The front is read after the wait, so a pass uses whatever front is active at
                // that moment.
                Transform thisImage = fronts[frontIndex];
                Transform top = thisImage.Find("top");
                Transform center = thisImage.Find("center");
                Transform bottom = thisImage.Find("bottom");
                if (UnityEngine.Random.value > 0.5f)
                {
                    // If the chosen part is missing, the pass spawns nothing and the loop waits
                    // again.
                    if (bottom != null)
                    {
                        GameObject inFish = GameObject.Instantiate<GameObject>(fish1);
                        inFish.SetActive(true);
                        // The parent is set before localPosition, so the position is taken
                        // relative to the part.
                        inFish.transform.parent = bottom;
                        // A y scale of -1 flips the bottom fish vertically.
                        inFish.transform.localScale = new Vector3(1, -1, 1);
                        // x falls in [-300, 300] and y in [380, 580]; for example, a Random.value
                        // of 0.5 for both gives (0, 480).
                        inFish.transform.localPosition = new Vector3(-300 + 600 * UnityEngine.Random.value, 380 + 200 * UnityEngine.Random.value, 0);
                        // The clone lives for two seconds, and this loop spawns nothing else
                        // during that time.
                        yield return new WaitForSeconds(2);
                        GameObject.DestroyImmediate(inFish);
                    }
                }
                else
                {
                    if (top != null)
                    {
                        GameObject outFish = GameObject.Instantiate<GameObject>(fish1);
                        outFish.SetActive(true);
                        outFish.transform.parent = top;
                        outFish.transform.localScale = new Vector3(1, 1, 1);
                        outFish.transform.localPosition = new Vector3(-300 + 600 * UnityEngine.Random.value, 380 + 200 * UnityEngine.Random.value, 0);
                        yield return new WaitForSeconds(2);
                        GameObject.DestroyImmediate(outFish);
                    }
                }
            }
        }

        /// <summary>
        /// Same loop as Gen1, but it clones fish2, keeps each one for four seconds and does not
        /// flip the bottom fish.
        /// </summary>
        IEnumerator Gen2()
        {
            while (true)
            {
                float delay = UnityEngine.Random.value;
                yield return new WaitForSeconds(delay);
                Transform thisImage = fronts[frontIndex];
                Transform top = thisImage.Find("top");
                Transform center = thisImage.Find("center");
                Transform bottom = thisImage.Find("bottom");
                if (UnityEngine.Random.value > 0.5f)
                {
                    if (bottom != null)
                    {
                        GameObject inFish = GameObject.Instantiate<GameObject>(fish2);
                        inFish.SetActive(true);
                        inFish.transform.parent = bottom;
                        inFish.transform.localScale = new Vector3(1, 1, 1);
                        inFish.transform.localPosition = new Vector3(-300 + 600 * UnityEngine.Random.value, 380 + 200 * UnityEngine.Random.value, 0);
                        yield return new WaitForSeconds(4);
                        GameObject.DestroyImmediate(inFish);
                    }
                }
                else
                {
                    if (top != null)
                    {
                        GameObject outFish = GameObject.Instantiate<GameObject>(fish2);
                        outFish.SetActive(true);
                        outFish.transform.parent = top;
                        outFish.transform.localScale = new Vector3(1, 1, 1);
                        outFish.transform.localPosition = new Vector3(-300 + 600 * UnityEngine.Random.value, 380 + 200 * UnityEngine.Random.value, 0);
                        yield return new WaitForSeconds(4);
                        GameObject.DestroyImmediate(outFish);
                    }
                }
            }
        }

        /// <summary>
        /// Repeats GetBackground's front and back sizing on the temp road, using the frontIndex
        /// already chosen rather than picking a new one, then positions the tempFill frame and
        /// chooses its variant. With hLevel 2, the top parts sit at y 60 and the bottom parts at
        /// -60, and the front center is CENTER_CELL_HEIGHT * 3 tall while the back center is
        /// CENTER_CELL_HEIGHT * 2.
        /// </summary>
        void GetFrontBg(int hLevel)
        {
            Transform top = tempBack.Find("top");
            Transform center = tempBack.Find("center");
            Transform bottom = tempBack.Find("bottom");
            // Every other front is hidden first, and then the selected one is shown.
            for (int i = 0; i < tempFronts.Length; i++)
            {
                if (frontIndex != i)
                {
                    tempFronts[i].gameObject.SetActive(false);
                }
            }
            tempFronts[frontIndex].gameObject.SetActive(true);
            Transform f = tempFronts[frontIndex];
            Transform ftop = f.Find("top");
            Transform fcenter = f.Find("center");
            Transform fbottom = f.Find("bottom");
            // Each center row moves the top parts up by 30 and the bottom parts down by 30.
            int addHeight = 30;
            top.localPosition = new Vector3(0, addHeight * hLevel, 0);
            ftop.localPosition = new Vector3(0, addHeight * hLevel, 0);
            bottom.localPosition = new Vector3(0, -addHeight * hLevel, 0);
            fbottom.localPosition = new Vector3(0, -addHeight * hLevel, 0);
            Vector2 frontSize = fcenter.GetComponent<SpriteRenderer>().size;
            // The front center is always one cell taller than the back center, so at zero rows the
            // front still has one cell of height.
            fcenter.GetComponent<SpriteRenderer>().size = new Vector2(frontSize.x, GameConfig.CENTER_CELL_HEIGHT * (hLevel + 1));
            Vector2 backSize = center.GetComponent<SpriteRenderer>().size;
            center.GetComponent<SpriteRenderer>().size = new Vector2(backSize.x, GameConfig.CENTER_CELL_HEIGHT * (hLevel));

            Transform fillTop = tempFill.Find("top");
            Transform fillLeft = tempFill.Find("left");
            Transform fillRight = tempFill.Find("right");
            Transform fillBottom = tempFill.Find("bottom");

            Transform rainbowTop = tempFill.Find("topR");
            Transform rainbowLeft = tempFill.Find("leftR");
            Transform rainbowRight = tempFill.Find("rightR");
            Transform rainbowBottom = tempFill.Find("bottomR");

            // Fill edges sit 162 units past the center, plus 30 per row; with hLevel 2 that puts
            // them at y 222 and -222.
            fillTop.localPosition = new Vector3(0, 162 + addHeight * hLevel, 0);
            fillBottom.localPosition = new Vector3(0, -150 - 12 - addHeight * hLevel, 0);

            rainbowTop.localPosition = new Vector3(0, 162 + addHeight * hLevel, 0);
            rainbowBottom.localPosition = new Vector3(0, -150 - 12 - addHeight * hLevel, 0);

            // Side fills exist only when there are center rows. At zero rows all four side sprites
            // are hidden, because they would have zero height.
            if (hLevel > 0)
            {
                // Each side sprite is ROAD_WIDTH wide and CENTER_CELL_HEIGHT tall per row.
                rainbowRight.GetComponent<SpriteRenderer>().size = new Vector2(GameConfig.ROAD_WIDTH, GameConfig.CENTER_CELL_HEIGHT * (hLevel));
                rainbowLeft.GetComponent<SpriteRenderer>().size = new Vector2(GameConfig.ROAD_WIDTH, GameConfig.CENTER_CELL_HEIGHT * (hLevel));
                fillRight.GetComponent<SpriteRenderer>().size = new Vector2(GameConfig.ROAD_WIDTH, GameConfig.CENTER_CELL_HEIGHT * (hLevel));
                fillLeft.GetComponent<SpriteRenderer>().size = new Vector2(GameConfig.ROAD_WIDTH, GameConfig.CENTER_CELL_HEIGHT * (hLevel));

                // A streak of at least RAIN_BOW_COUNT shows the rainbow sides and hides the plain
                // ones; otherwise the reverse.
                if (continueWinCount >= GameConfig.RAIN_BOW_COUNT)
                {
                    rainbowRight.gameObject.SetActive(true);
                    rainbowLeft.gameObject.SetActive(true);
                    fillRight.gameObject.SetActive(false);
                    fillLeft.gameObject.SetActive(false);
                }
                else
                {
                    fillRight.gameObject.SetActive(true);
                    fillLeft.gameObject.SetActive(true);
                    rainbowRight.gameObject.SetActive(false);
                    rainbowLeft.gameObject.SetActive(false);
                }
            }
            else
            {
                rainbowRight.gameObject.SetActive(false);
                rainbowLeft.gameObject.SetActive(false);
                fillRight.gameObject.SetActive(false);
                fillLeft.gameObject.SetActive(false);
            }

            // The top and bottom edges are always shown, in exactly one variant chosen by the same
            // streak test.
            if (continueWinCount >= GameConfig.RAIN_BOW_COUNT)
            {
                fillTop.gameObject.SetActive(false);
                fillBottom.gameObject.SetActive(false);
                rainbowTop.gameObject.SetActive(true);
                rainbowBottom.gameObject.SetActive(true);
            }
            else
            {
                fillTop.gameObject.SetActive(true);
                fillBottom.gameObject.SetActive(true);
                rainbowTop.gameObject.SetActive(false);
                rainbowBottom.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Lays out the live road for a level with hLevel center rows. It also stores centerNum and
        /// centerHeight, which OnSubLevelStarted and RefreshRoadArea rely on later. It reads the
        /// image fields that RefreshColors assigns, so RefreshColors must have run first.
        /// </summary>
        void GetBackground(int level, int hLevel)
        {
            centerNum = hLevel;
            Transform top = back.Find("top");
            Transform center = back.Find("center");
            Transform bottom = back.Find("bottom");
            // Level 1 always uses front 0, and other levels pick a random index in [0,
            // fronts.Length), because the int overload of Random.Range excludes its upper bound.
            frontIndex = 0;
            if (level != 1)
            {
                frontIndex = UnityEngine.Random.Range(0, fronts.Length);
            }
            for (int i = 0; i < fronts.Length; i++)
            {
                if (frontIndex != i)
                {
                    fronts[i].gameObject.SetActive(false);
                }
            }
            fronts[frontIndex].gameObject.SetActive(true);
            Transform f = fronts[frontIndex];
            Transform ftop = f.Find("top");
            Transform fcenter = f.Find("center");
            Transform fbottom = f.Find("bottom");
            int addHeight = 30;
            // The same 30-per-row offsets as GetFrontBg, applied here to the live back and front.
            top.localPosition = new Vector3(0, addHeight * hLevel, 0);
            ftop.localPosition = new Vector3(0, addHeight * hLevel, 0);
            bottom.localPosition = new Vector3(0, -addHeight * hLevel, 0);
            fbottom.localPosition = new Vector3(0, -addHeight * hLevel, 0);
            Vector2 frontSize = fcenter.GetComponent<SpriteRenderer>().size;
            fcenter.GetComponent<SpriteRenderer>().size = new Vector2(frontSize.x, GameConfig.CENTER_CELL_HEIGHT * (hLevel + 1));
            Vector2 backSize = center.GetComponent<SpriteRenderer>().size;
            center.GetComponent<SpriteRenderer>().size = new Vector2(backSize.x, GameConfig.CENTER_CELL_HEIGHT * (hLevel));

            // With hLevel 3, centerHeight is 90, so each side strip below becomes 180 tall.
            centerHeight = hLevel * addHeight;

            Left.anchoredPosition = new Vector2(-GameConfig.ROAD_RADIUS, 0);
            Left.sizeDelta = new Vector2(GameConfig.ROAD_WIDTH, centerHeight * 2);

            Right.anchoredPosition = new Vector2(GameConfig.ROAD_RADIUS, 0);
            Right.sizeDelta = new Vector2(GameConfig.ROAD_WIDTH, centerHeight * 2);

            // Top corner images are raised by centerHeight and bottom ones lowered by the same
            // amount, matching the back's top and bottom parts.
            topLeftImage.anchoredPosition = new Vector2(0, centerHeight);
            topRightImage.anchoredPosition = new Vector2(0, centerHeight);

            // The top and bottom edge fills start empty. RefreshRoadArea fills them in as road
            // pieces report their extents.
            topLeftImage.GetComponent<Image>().fillAmount = 0;
            topRightImage.GetComponent<Image>().fillAmount = 0;

            bottomLeftImage.anchoredPosition = new Vector2(0, -centerHeight);
            bottomRightImage.anchoredPosition = new Vector2(0, -centerHeight);

            bottomLeftImage.GetComponent<Image>().fillAmount = 0;
            bottomRightImage.GetComponent<Image>().fillAmount = 0;

            // The edge containers are inset by centerHeight from both ends, so they cover only the
            // straight middle section. RefreshRoadArea adds per-piece offsets on top of this same
            // base.
            LT.offsetMin = new Vector2(0, centerHeight);
            LT.offsetMax = new Vector2(0, -centerHeight);

            LB.offsetMin = new Vector2(0, centerHeight);
            LB.offsetMax = new Vector2(0, -centerHeight);

            RT.offsetMin = new Vector2(0, centerHeight);
            RT.offsetMax = new Vector2(0, -centerHeight);

            RB.offsetMin = new Vector2(0, centerHeight);
            RB.offsetMax = new Vector2(0, -centerHeight);

            // Each side edge image spans the full straight section, which is twice centerHeight.
            leftTopImage.sizeDelta = new Vector2(GameConfig.ROAD_WIDTH, centerHeight * 2);
            leftBottomImage.sizeDelta = new Vector2(GameConfig.ROAD_WIDTH, centerHeight * 2);
            rightTopImage.sizeDelta = new Vector2(GameConfig.ROAD_WIDTH, centerHeight * 2);
            rightBottomImage.sizeDelta = new Vector2(GameConfig.ROAD_WIDTH, centerHeight * 2);
        }

        /// <summary>
        /// Chooses the rainbow or normal child of each of the eight edge containers, points the
        /// private image fields at the chosen children, and tints those images and all tempFill
        /// sprites. The tint comes from the selected car's hex color with alpha set to 0.7.
        /// </summary>
        void RefreshColors()
        {
            int carId = Controller.GetSelectCar();
            CarData carData = Singleton<DataBase>.instance.GetCarDataByID(carId);
            Color useColor = carData.color.HexToColor();
            useColor.a = 0.7f;
            // When the streak reaches the threshold, the tint becomes white at 0.85 alpha, so the
            // rainbow sprites keep their own colors and are only made partly transparent.
            if (continueWinCount >= GameConfig.RAIN_BOW_COUNT)
            {
                useColor = new Color(1, 1, 1, 0.85f);
                TL.Find("rainbow").gameObject.SetActive(true);
                TL.Find("normal").gameObject.SetActive(false);
                TR.Find("rainbow").gameObject.SetActive(true);
                TR.Find("normal").gameObject.SetActive(false);
                BL.Find("rainbow").gameObject.SetActive(true);
                BL.Find("normal").gameObject.SetActive(false);
                BR.Find("rainbow").gameObject.SetActive(true);
                BR.Find("normal").gameObject.SetActive(false);
                // These assignments must follow the SetActive calls above, because GetBackground
                // and RefreshRoadArea work only through these fields.
                topLeftImage = TL.Find("rainbow").GetComponent<RectTransform>();
                topRightImage = TR.Find("rainbow").GetComponent<RectTransform>();
                bottomLeftImage = BL.Find("rainbow").GetComponent<RectTransform>();
                bottomRightImage = BR.Find("rainbow").GetComponent<RectTransform>();

                leftTopImage = LT.Find("rainbow").GetComponent<RectTransform>();
                leftBottomImage = LB.Find("rainbow").GetComponent<RectTransform>();
                rightTopImage = RT.Find("rainbow").GetComponent<RectTransform>();
                rightBottomImage = RB.Find("rainbow").GetComponent<RectTransform>();
                LT.Find("rainbow").gameObject.SetActive(true);
                LT.Find("normal").gameObject.SetActive(false);
                LB.Find("rainbow").gameObject.SetActive(true);
                LB.Find("normal").gameObject.SetActive(false);
                RT.Find("rainbow").gameObject.SetActive(true);
                RT.Find("normal").gameObject.SetActive(false);
                RB.Find("rainbow").gameObject.SetActive(true);
                RB.Find("normal").gameObject.SetActive(false);
            }
            else
            {
                TL.Find("rainbow").gameObject.SetActive(false);
                TL.Find("normal").gameObject.SetActive(true);
                TR.Find("rainbow").gameObject.SetActive(false);
                TR.Find("normal").gameObject.SetActive(true);
                BL.Find("rainbow").gameObject.SetActive(false);
                BL.Find("normal").gameObject.SetActive(true);
                BR.Find("rainbow").gameObject.SetActive(false);
                BR.Find("normal").gameObject.SetActive(true);
                topLeftImage = TL.Find("normal").GetComponent<RectTransform>();
                topRightImage = TR.Find("normal").GetComponent<RectTransform>();
                bottomLeftImage = BL.Find("normal").GetComponent<RectTransform>();
                bottomRightImage = BR.Find("normal").GetComponent<RectTransform>();

                leftTopImage = LT.Find("normal").GetComponent<RectTransform>();
                leftBottomImage = LB.Find("normal").GetComponent<RectTransform>();
                rightTopImage = RT.Find("normal").GetComponent<RectTransform>();
                rightBottomImage = RB.Find("normal").GetComponent<RectTransform>();

                LT.Find("rainbow").gameObject.SetActive(false);
                LT.Find("normal").gameObject.SetActive(true);
                LB.Find("rainbow").gameObject.SetActive(false);
                LB.Find("normal").gameObject.SetActive(true);
                RT.Find("rainbow").gameObject.SetActive(false);
                RT.Find("normal").gameObject.SetActive(true);
                RB.Find("rainbow").gameObject.SetActive(false);
                RB.Find("normal").gameObject.SetActive(true);
            }
            topLeftImage.GetComponent<Image>().color = useColor;
            topRightImage.GetComponent<Image>().color = useColor;
            bottomLeftImage.GetComponent<Image>().color = useColor;
            bottomRightImage.GetComponent<Image>().color = useColor;

            leftTopImage.GetComponent<Image>().color = useColor;
            leftBottomImage.GetComponent<Image>().color = useColor;
            rightTopImage.GetComponent<Image>().color = useColor;
            rightBottomImage.GetComponent<Image>().color = useColor;

            // Both the plain and rainbow tempFill sprites are tinted whatever the streak is, and
            // GetFrontBg decides which set is visible.
            Transform fillTop = tempFill.Find("top");
            Transform fillLeft = tempFill.Find("left");
            Transform fillRight = tempFill.Find("right");
            Transform fillBottom = tempFill.Find("bottom");
            fillLeft.GetComponent<SpriteRenderer>().color = useColor;
            fillRight.GetComponent<SpriteRenderer>().color = useColor;
            fillTop.GetComponent<SpriteRenderer>().color = useColor;
            fillBottom.GetComponent<SpriteRenderer>().color = useColor;

            Transform rainbowTop = tempFill.Find("topR");
            Transform rainbowLeft = tempFill.Find("leftR");
            Transform rainbowRight = tempFill.Find("rightR");
            Transform rainbowBottom = tempFill.Find("bottomR");
            rainbowLeft.GetComponent<SpriteRenderer>().color = useColor;
            rainbowRight.GetComponent<SpriteRenderer>().color = useColor;
            rainbowTop.GetComponent<SpriteRenderer>().color = useColor;
            rainbowBottom.GetComponent<SpriteRenderer>().color = useColor;
        }

        protected override void OnRefresh(LevelInfo level)
        {
            base.OnRefresh(level);
        }

        /// <summary>
        /// RefreshColors runs first so that GetBackground writes to the images for the current
        /// variant. The level value cast to int decides the front choice, and center_num gives the
        /// row count.
        /// </summary>
        protected override void OnSubLevelReadyToStart(int subLevel)
        {
            base.OnSubLevelReadyToStart(subLevel);
            RefreshColors();

            GetBackground((int)Neuron.GetCurrentLevel(), Neuron.GetCurrentLevel().center_num);

            // The first sub-level snaps the live road into place at full scale and hides the temp
            // road off to the left at half scale.
            if (subLevel == 0)
            {
                gameRoad.localPosition = new Vector3(0, 0, 0);
                gameRoad.localScale = new Vector3(1, 1, 1);
                tempRoad.localPosition = new Vector3(-800, 0, 0);
                tempRoad.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                tempRoad.gameObject.SetActive(false);
            }
            else
            {
                // Later sub-levels start the live road off to the right at half scale with the
                // temp road centered. The live road slides to 0 from 0.5 s to 1.5 s and grows back
                // to full scale from 0.8 s to 1.1 s.
                gameRoad.localPosition = new Vector3(800, 0, 0);
                tempRoad.localPosition = new Vector3(0, 0, 0);
                gameRoad.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                tempRoad.localScale = new Vector3(1f, 1f, 1f);
                tempRoad.gameObject.SetActive(true);
                iTween.MoveTo(gameRoad.gameObject, iTween.Hash("x", 0, "islocal", true, "time", 1f, "delay", 0.5f));
                iTween.ScaleTo(gameRoad.gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "easeType", "easeInOutExpo", "islocal", true, "time", 0.3f, "delay", 0.8f));
                // The temp road slides left from 0.2 s to 1.2 s and shrinks to half scale over the
                // first 0.3 s. In this class GetFrontBg runs only from OnSubLevelStarted and
                // OnShowSelectCar, so the temp road keeps the layout it was last given.
                iTween.MoveTo(tempRoad.gameObject, iTween.Hash("x", -800, "islocal", true, "time", 1f, "delay", 0.2f));
                iTween.ScaleTo(tempRoad.gameObject, new Vector3(0.5f, 0.5f, 0.5f), 0.3f);
            }
        }

        /// <summary>
        /// Lays out the temp road to match the current sub-level: flat for sub-level 0, otherwise
        /// with the centerNum stored by GetBackground. That layout is what slides out at the next
        /// sub-level.
        /// </summary>
        protected override void OnSubLevelStarted(int subLevel)
        {
            base.OnSubLevelStarted(subLevel);
            if (subLevel == 0)
            {
                GetFrontBg(0);
            }
            else
            {
                GetFrontBg(centerNum);
            }
        }

        protected override void OnLevelStarted()
        {
            base.OnLevelStarted();
        }

        protected override void OnInitialize()
        {
        }

        /// <summary>
        /// The car selection screen shows a flat layout on front 0, which is forced by level 1,
        /// tinted for the car currently selected.
        /// </summary>
        protected override void OnShowSelectCar()
        {
            base.OnShowSelectCar();
            RefreshColors();
            GetBackground(1, 0);
            GetFrontBg(0);
        }

        /// <summary>
        /// A win adds one to the saved streak and a loss resets it to zero. The new value shows
        /// only when RefreshColors and GetFrontBg next run.
        /// </summary>
        protected override void OnLevelEnded(bool win)
        {
            base.OnLevelEnded(win);
            if (win)
            {
                continueWinCount++;
                Data.SaveInt(DataBase.WIN_GAME_COUNT, continueWinCount);
            }
            else
            {
                continueWinCount = 0;
                Data.SaveInt(DataBase.WIN_GAME_COUNT, 0);
            }
        }

        /// <summary>
        /// Only the areas present in the dictionary are updated, and the rest keep their last
        /// values. The branch depends on each piece's own roadArea, not on the key.
        /// </summary>
        public void RefreshRoadArea(Dictionary<RoadArea, RoadPiece> areaDict)
        {
            foreach (RoadArea area in areaDict.Keys)
            {
                RoadPiece piece = areaDict[area];
                if (piece.roadArea == RoadArea.LEFT)
                {
                    // Per-piece offsets are added to the same base inset that GetBackground set,
                    // so a piece offset of 0 restores the GetBackground layout.
                    LT.offsetMin = new Vector2(0, centerHeight + piece.TopBottomOffset);
                    LT.offsetMax = new Vector2(0, -centerHeight + piece.TopTopOffset);

                    LB.offsetMin = new Vector2(0, centerHeight + piece.BottomBottomOffset);
                    LB.offsetMax = new Vector2(0, -centerHeight + piece.BottomTopOffset);
                }
                if (piece.roadArea == RoadArea.RIGHT)
                {
                    RT.offsetMin = new Vector2(0, centerHeight + piece.TopBottomOffset);
                    RT.offsetMax = new Vector2(0, -centerHeight + piece.TopTopOffset);

                    RB.offsetMin = new Vector2(0, centerHeight + piece.BottomBottomOffset);
                    RB.offsetMax = new Vector2(0, -centerHeight + piece.BottomTopOffset);
                }
                if (piece.roadArea == RoadArea.TOP)
                {
                    // The left image fills up to the piece's start and the right image fills from
                    // its end, so together they cover the edge outside [from, to]. With from 0.3
                    // and to 0.8, the left fill is 0.301 and the right fill is 0.199.
                    if (piece.from > 0)
                    {
                        topLeftImage.GetComponent<Image>().fillAmount = piece.from + 0.001f;
                    }
                    else
                    {
                        // A piece that starts at 0 or earlier leaves the left image empty.
                        topLeftImage.GetComponent<Image>().fillAmount = 0;
                    }

                    if (1 - piece.to > 0)
                    {
                        topRightImage.GetComponent<Image>().fillAmount = 1 - piece.to - 0.001f;
                    }
                    else
                    {
                        // A piece that ends at 1 or later leaves the right image empty.
                        topRightImage.GetComponent<Image>().fillAmount = 0;
                    }
                }
                // Same fill rule as TOP, applied to the bottom images.
                if (piece.roadArea == RoadArea.BOTTOM)
                {
                    if (piece.from > 0)
                    {
                        bottomLeftImage.GetComponent<Image>().fillAmount = piece.from + 0.001f;
                    }
                    else
                    {
                        bottomLeftImage.GetComponent<Image>().fillAmount = 0;
                    }
                    if (1 - piece.to > 0)
                    {
                        bottomRightImage.GetComponent<Image>().fillAmount = 1 - piece.to - 0.001f;
                    }
                    else
                    {
                        bottomRightImage.GetComponent<Image>().fillAmount = 0;
                    }
                }
            }
        }



    }
}
