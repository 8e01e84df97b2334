/*
 * Drives a car around a closed track under tap control. The track is two half-circles, joined by
 * two vertical straights when the road has a center height. The code tracks how far the car has
 * reached in each direction and reports the sub-level won once the two reaches add up to one lap.
 * Each frame, Update advances a signed distance sub, pushes out the cw and ccw extremes, and turns
 * distances into poses through GetRot for the car and both end markers. It then hands the coverage
 * bounds written by UpdateTopAndBottomArea to Road.instance. A sub-level runs
 * OnSubLevelReadyToStart (rebuild, Reset, READY/GO countdown), then OnSubLevelStarted (clear
 * reaches, set speed, start moving), then OnSubLevelEnded; Relive resumes a lost car without
 * clearing its reaches.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PriroMex
{
    /// <summary>
    /// Motion hangs on isRotate: Update only moves the car while it is true. OnSubLevelStarted and
    /// the end of ReliveIE set it. Reset, OnSubLevelEnded and a completed lap in RefreshProgress
    /// clear it. The inherited direction and speed fields drive the movement.
    /// </summary>
    public class ChaseCar : MoveAble<ChaseCar>
    {

        /// <summary>
        /// Shows READY/GO during countdowns and the percentage while running; its colour is
        /// recomputed every frame in RefreshProgress.
        /// </summary>
        public TextMeshPro progressText;
        /// <summary>
        /// fromSp follows the farthest counter-clockwise reach (ccw) and ToMarker the farthest
        /// clockwise reach (cw); carTransfrom parents the instantiated car model, which is expected
        /// to be its first child.
        /// </summary>
        public Transform fromSp, ToMarker, carTransfrom;

        /// <summary>
        /// Whole percent of the lap covered, 0 to 100, written by RefreshProgress.
        /// </summary>
        public int progress = 0;
        
        /// <summary>
        /// Lap length set by Reset: 2·785.3982 for the bare circle, plus 4·centerHeight when the
        /// road has straights.
        /// </summary>
        private float progressLength;
        
        /// <summary>
        /// Per-section coverage values, rebuilt by Reset and rewritten each frame by
        /// UpdateTopAndBottomArea before being passed to Road.instance.RefreshRoadArea. TOP and
        /// BOTTOM exist after every Reset; LEFT and RIGHT only when the road has straights.
        /// </summary>
        private Dictionary<RoadArea, RoadPiece> roadAreas = new Dictionary<RoadArea, RoadPiece>();
        
        //当前是否是rotate状态。刚开始，死了等情况下，不能转移动轨迹
        private bool isRotate = false;
        /// <summary>
        /// Farthest distances reached from the start in each direction. They only grow until a
        /// sub-level start or the car-select screen sets them back to 0, and their sum is the
        /// coverage. Example: sub reaching +300 and then swinging back to -120 leaves cw=300 and
        /// ccw=120, so 420 is covered.
        /// </summary>
        private float cw = 0f;
        private float ccw = 0f;
        /// <summary>
        /// Copied from the level data in OnRefresh; the track methods instead read
        /// Road.instance.centerHeight into locals of the same name.
        /// </summary>
        private int centerHeight = 0;
        /// <summary>
        /// Signed distance along the track from the start point: positive on the clockwise side,
        /// negative on the counter-clockwise side.
        /// </summary>
        private float sub = 0f;

        /// <summary>
        /// Fixed priority value of 1 for this mover.
        /// </summary>
        public override int GetPriority()
        {
            return 1;
        }

        /// <summary>
        /// Both markers stay hidden until a sub-level starts.
        /// </summary>
        protected override void OnInitialize()
        {
            fromSp.gameObject.SetActive(false);
            ToMarker.gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns to a neutral state for the car-select screen. It removes the current model,
        /// clears the reaches and the text, and parks both markers hidden at the start pose
        /// (-ROAD_RADIUS, 0). sub is left as is; OnSubLevelStarted clears it.
        /// </summary>
        protected override void OnShowSelectCar()
        {
            base.OnShowSelectCar();
            if (carTransfrom.childCount > 0)
            {
                Destroy(carTransfrom.GetChild(0).gameObject);
            }

            progress = 0;
            cw = 0;
            ccw = 0;
            progressText.SetText("");
            fromSp.gameObject.SetActive(false);
            ToMarker.gameObject.SetActive(false);
            fromSp.transform.localPosition = new Vector3(-GameConfig.ROAD_RADIUS, 0, 0);
            ToMarker.transform.localPosition = new Vector3(-GameConfig.ROAD_RADIUS, 0, 0);
            fromSp.transform.localEulerAngles = new Vector3(0, 0, 0);
            ToMarker.transform.localEulerAngles = new Vector3(0, 0, 0);
        }

        protected override void OnReadyToStart()
        {
            base.OnReadyToStart();
            
        }

        protected override void OnRefresh(LevelInfo levelData)
        {
            base.OnRefresh(levelData);
            centerHeight = levelData.center_num;
        }

        /// <summary>
        /// Shows the car holder again, since a lost sub-level hides it, and starts the rebuild and
        /// countdown; subLevel 0 skips the pause before it.
        /// </summary>
        protected override void OnSubLevelReadyToStart(int subLevel)
        {
            base.OnSubLevelReadyToStart(subLevel);
            carTransfrom.gameObject.SetActive(true);
            StartCoroutine(OnSubLevelReady(subLevel == 0));
            
        }

        /// <summary>
        /// Rebuilds the car for a new sub-level and plays the countdown. Moving starts only later,
        /// when OnSubLevelStarted sets isRotate.
        /// </summary>
        private IEnumerator OnSubLevelReady(bool isFirst) {
            fromSp.gameObject.SetActive(false);
            ToMarker.gameObject.SetActive(false);
            if (carTransfrom.childCount > 0)
            {
                Destroy(carTransfrom.GetChild(0).gameObject);
            }

            progressText.gameObject.SetActive(false);
            progressText.color = Color.white;
            // Later sub-levels wait 1.5 s before resetting; the first one starts at once.
            if (!isFirst) {
                yield return new WaitForSeconds(1.5f);
            }

            // Reset runs before the model is placed. It puts this object at the start pose, sets
            // direction to CW, and rebuilds roadAreas and progressLength for the current road.
            Reset();
            fromSp.transform.localPosition = new Vector3(-GameConfig.ROAD_RADIUS, 0, 0);
            ToMarker.transform.localPosition = new Vector3(-GameConfig.ROAD_RADIUS, 0, 0);
            fromSp.transform.localEulerAngles = new Vector3(0, 0, 0);
            ToMarker.transform.localEulerAngles = new Vector3(0, 0, 0);
            int selCarID = Controller.GetSelectCar();
            // Loads the selected car prefab from Resources by the path stored in its car data;
            // Instantiate throws if Resources.Load finds nothing at that path.
            GameObject carModel = Object.Instantiate(Resources.Load<GameObject>(DataBase.instance.GetCarDataByID(selCarID).item));
            carTransfrom.localEulerAngles = Vector3.zero;
            carModel.transform.SetParent(carTransfrom);
            carModel.transform.localPosition = Vector3.zero;
            carModel.transform.localEulerAngles = Vector3.zero;
            carModel.transform.localScale = Vector3.one * GameConfig.BASE_CAR_SIZE;
            // The name matters: this coroutine, OnSubLevelEnded and ReliveIE all look up the smoke
            // effect by the path myCar/Smoke.
            carModel.name = "myCar";
            var smoke = carTransfrom.Find("myCar/Smoke");
            // Smoke stays off through the countdown and is switched on when it ends.
            smoke.gameObject.SetActive(false);
            var endScale = new Vector3(0.5f, 0.5f, 0.5f);
            progressText.gameObject.SetActive(true);
            progressText.SetText("READY");
            progressText.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
            // Countdown pattern, repeated in ReliveIE. The text pops from 0.2 to full scale in 0.3
            // s, holds until 0.7 s, then shrinks to 0.5 in 0.2 s. After 0.25 s the same runs with
            // GO, for 1.65 s of waits in total.
            iTween.ScaleTo(progressText.gameObject, iTween.Hash(
                "scale", Vector3.one,
                "easeType", "easeInOutExpo",
                "islocal", true, 
                "time", 0.3f));
            yield return new WaitForSeconds(0.7f);
            iTween.ScaleTo(progressText.gameObject, iTween.Hash(
                "scale", endScale,
                "easeType", "easeInOutExpo",
                "islocal", true, 
                "time", 0.2f));
            yield return new WaitForSeconds(0.25f);
            progressText.SetText("GO");
            iTween.ScaleTo(progressText.gameObject, iTween.Hash(
                "scale", Vector3.one,
                "easeType", "easeInOutExpo",
                "islocal", true, 
                "time", 0.3f));
            yield return new WaitForSeconds(0.7f);
            iTween.ScaleTo(progressText.gameObject, iTween.Hash(
                "scale", endScale,
                "easeType", "easeInOutExpo",
                "islocal", true, 
                "time", 0.2f));
            smoke.gameObject.SetActive(true);
        }

        /// <summary>
        /// Begins moving. It clears progress and both reaches, removes any leftover countdown tween
        /// and fixes the text at full scale. It then sets this sub-level's speed and shows both
        /// markers. Direction stays as Reset left it, CW.
        /// </summary>
        protected override void OnSubLevelStarted(int subLevel)
        {
            base.OnSubLevelStarted(subLevel);
            progressText.gameObject.SetActive(true);
            progress = 0;
            progressText.SetText("0%");

            var tween = progressText.gameObject.GetComponent<iTween>();
            if (tween != null)
            {
                // DestroyImmediate removes the iTween component within this call, so it cannot
                // apply another scale step over the scale set below.
                Object.DestroyImmediate(tween);
            }
            progressText.transform.localScale = Vector3.one;
            cw = 0;
            ccw = 0;
            sub = 0f;
            var baseinfo = DataBase.instance.baseInfo;
            // Speed grows geometrically per sub-level and is floored to a whole number. Example:
            // level speed 200 with speedRate 1.1 at subLevel 2 gives 200·1.21 = 242.
            speed = Mathf.FloorToInt(Neuron.GetCurrentLevel().speed * Mathf.Pow(baseinfo.speedRate, subLevel));
            fromSp.gameObject.SetActive(true);
            ToMarker.gameObject.SetActive(true);

            isRotate = true;
        }

        /// <summary>
        /// Hides the percentage only on a won level; after a loss it stays visible.
        /// </summary>
        protected override void OnLevelEnded(bool result)
        {
            base.OnLevelEnded(result);
            if (result) {
                progressText.gameObject.SetActive(false);
            }
        }

        protected override void OnLevelStarted()
        {
            base.OnLevelStarted();
        }

        /// <summary>
        /// Stops movement either way. A win only turns off the smoke; a loss hides the whole car
        /// holder, which OnSubLevelReadyToStart or Relive shows again.
        /// </summary>
        protected override void OnSubLevelEnded(bool result)
        {
            base.OnSubLevelEnded(result);
            //轨迹停止
            isRotate = false; 
            if (result)
            {
                carTransfrom.Find("myCar/Smoke").gameObject.SetActive(false);
            }
            else { 
                carTransfrom.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Per-frame move while isRotate is on. Progress is checked before moving, so a lap
        /// completed during this frame is only detected on the next one.
        /// </summary>
        void Update()
        {
            if (isRotate)
            {
                if (RefreshProgress())
                {
                    return;//如果进度已经达到了100%，则不能再改变旋转的位置了
                }

                // The child turns 180° about Z for CCW so the car faces its travel direction. The
                // pose computed below is always the clockwise-facing one for that point of the
                // track.
                if (direction == MoveDirection.CW)
                {
                    transform.GetChild(0).localEulerAngles = new Vector3(0, 0, 0);
                } else {
                    transform.GetChild(0).localEulerAngles = new Vector3(0, 0, 180f);
                }
                
                // sub moves by speed·deltaTime in the current direction, and the extreme on that
                // side is pushed out when sub passes it. Example: speed 200 at 60 fps moves about
                // 3.33 per frame.
                if (direction == MoveDirection.CW) {
                    sub += speed * Time.deltaTime;
                    if (cw < sub) {
                        cw = sub;
                    }
                }
                if (direction == MoveDirection.CCW) {
                    sub -= speed * Time.deltaTime;
                    if (ccw < -sub) {
                        ccw = -sub;
                    }
                }

                UpdateTopAndBottomArea();
                // The pose depends on which side of the start the car is on (the sign of sub), not
                // on its heading. GetRot returns a temporary GameObject that only carries the
                // position and angles.
                GameObject cwTrans = null;
                if (sub > 0)
                {
                    cwTrans = GetRot(MoveDirection.CW, sub);
                }
                else
                {
                    cwTrans = GetRot(MoveDirection.CCW, -sub);
                }
                transform.localPosition = cwTrans.transform.localPosition;
                transform.localEulerAngles = cwTrans.transform.localEulerAngles;
                Destroy(cwTrans);
                
                // The markers sit at the two extremes: ToMarker at distance cw clockwise and
                // fromSp at distance ccw counter-clockwise, so the covered stretch lies between
                // them.
                var toCor = GetRot(MoveDirection.CW, cw);
                ToMarker.transform.localPosition = toCor.transform.localPosition;
                ToMarker.transform.localEulerAngles = toCor.transform.localEulerAngles;
                var fromCor = GetRot(MoveDirection.CCW, ccw);
                
                fromSp.transform.localPosition = fromCor.transform.localPosition;
                fromSp.transform.localEulerAngles = fromCor.transform.localEulerAngles;

                Destroy(toCor);
                Destroy(fromCor);

                // Passes the bounds just written by UpdateTopAndBottomArea to the road.
                Road.instance.RefreshRoadArea(roadAreas);
            }
        }

        /// <summary>
        /// Writes how much of each track section the reaches cw and ccw cover, following GetRot's
        /// layout. Straight bounds are y values and arc bounds are fractions from 0 to 1 in
        /// from/to. The clockwise block runs first and the counter-clockwise block second, so where
        /// both set a field, the ccw value is kept.
        /// </summary>
        private void UpdateTopAndBottomArea()
        {
            var centerHeight = Road.instance.centerHeight;
            var arcLength = 785.3982f;
            // This branch indexes LEFT and RIGHT, which Reset adds only when
            // Road.instance.centerNum > 0, so it relies on that agreeing with centerHeight > 0;
            // the dictionary indexer throws for a missing key.
            if (centerHeight > 0)
            {
                if (cw < centerHeight && ccw < centerHeight)//此时车子是在左侧区域内
                {
                    // Both reaches are still on the left straight, so the covered y span is -ccw
                    // to cw, kept in the Top pair. Example: cw=40 and ccw=30 give -30 to 40.
                    roadAreas[RoadArea.LEFT].TopBottomOffset = -ccw;
                    roadAreas[RoadArea.LEFT].TopTopOffset = cw;
                }
                else if (cw < centerHeight)
                {
                    roadAreas[RoadArea.LEFT].TopBottomOffset = 0;
                    roadAreas[RoadArea.LEFT].TopTopOffset = cw;
                }
                else if (ccw < centerHeight)
                {
                    roadAreas[RoadArea.LEFT].BottomTopOffset = 0;
                    roadAreas[RoadArea.LEFT].BottomBottomOffset = -ccw;
                }

                // The clockwise reach is past the left straight, so its top half is fully covered
                // from 0 to centerHeight. The low end extends to -ccw while ccw is still on the
                // straight.
                if (cw >= centerHeight)//此时车子是在顶部区域内
                {
                    roadAreas[RoadArea.LEFT].TopBottomOffset = 0;
                    roadAreas[RoadArea.LEFT].TopTopOffset = centerHeight;
                    if (ccw < centerHeight) {
                        roadAreas[RoadArea.LEFT].TopBottomOffset = -ccw;
                    }
                    if (cw < centerHeight + arcLength)
                    {
                        // Fraction of the top arc covered clockwise. Example: centerHeight 100 and
                        // cw 492.7 give 392.7/785.3982 = 0.5.
                        roadAreas[RoadArea.TOP].from = (cw - centerHeight) / (arcLength);
                    }
                    else if (cw >= centerHeight + arcLength)
                    {
                        roadAreas[RoadArea.TOP].from = 1;
                        roadAreas[RoadArea.TOP].to = 1;
                        //缺矩形area
                        if (cw < centerHeight * 3 + arcLength)
                        {
                            roadAreas[RoadArea.RIGHT].TopTopOffset = centerHeight;
                            // Right straight covered from centerHeight down to the car's y.
                            // Example: cw = centerHeight + arcLength + 50 sets the low bound to
                            // centerHeight - 50.
                            roadAreas[RoadArea.RIGHT].TopBottomOffset = centerHeight - (cw - centerHeight - arcLength);
                        }
                        else if (cw >= centerHeight * 3 + arcLength)
                        {
                            // Whole right straight passed: all four right bounds become
                            // -centerHeight.
                            roadAreas[RoadArea.RIGHT].TopTopOffset = centerHeight;
                            roadAreas[RoadArea.RIGHT].TopBottomOffset = -centerHeight;
                            roadAreas[RoadArea.RIGHT].BottomBottomOffset = -centerHeight;
                            roadAreas[RoadArea.RIGHT].BottomTopOffset = -centerHeight;
                            if (cw < centerHeight * 3 + arcLength * 2)
                            {
                                // The bottom arc's to falls from 1 to 0 as the clockwise reach
                                // crosses it from the right end.
                                roadAreas[RoadArea.BOTTOM].to = 1-(cw - centerHeight * 3 - arcLength) / (arcLength);
                            }
                            else if(cw >= centerHeight * 3 + arcLength * 2){
                                roadAreas[RoadArea.BOTTOM].from = 0;
                                roadAreas[RoadArea.BOTTOM].to = 0;
                                //左边的矩形的切割
                                if (cw > centerHeight * 3 + arcLength * 2)
                                {
                                    // The clockwise reach is back on the lower half of the left
                                    // straight. The span runs from -centerHeight up to the car's
                                    // y, which is 0 when cw equals the full lap 4·centerHeight +
                                    // 2·arcLength.
                                    roadAreas[RoadArea.LEFT].BottomBottomOffset = -centerHeight;
                                    roadAreas[RoadArea.LEFT].BottomTopOffset = cw - centerHeight * 3 - arcLength * 2 - centerHeight;
                                }
                            }
                        }
                    }
                }

                // Mirror of the clockwise block for the counter-clockwise reach, which runs down
                // the left straight, along the bottom arc, up the right straight and back across
                // the top arc.
                if (ccw >= centerHeight)
                {
                    roadAreas[RoadArea.LEFT].BottomTopOffset = 0;
                    roadAreas[RoadArea.LEFT].BottomBottomOffset = -centerHeight;
                    if (ccw < centerHeight + arcLength)
                    {
                        roadAreas[RoadArea.BOTTOM].from = (ccw - centerHeight)/(arcLength);
                    }
                    else if (ccw >= centerHeight + arcLength)
                    {
                        roadAreas[RoadArea.BOTTOM].from = 1;
                        roadAreas[RoadArea.BOTTOM].to = 1;
                        //缺矩形area
                        if (ccw < centerHeight * 3 + arcLength)
                        {
                            roadAreas[RoadArea.RIGHT].BottomBottomOffset = -centerHeight;
                            // Right straight covered from -centerHeight up to the car's y.
                            roadAreas[RoadArea.RIGHT].BottomTopOffset = -centerHeight + (ccw - centerHeight - arcLength);
                        }
                        else if (ccw >= centerHeight * 3 + arcLength)
                        {
                            roadAreas[RoadArea.RIGHT].TopTopOffset = centerHeight;
                            roadAreas[RoadArea.RIGHT].TopBottomOffset = centerHeight;
                            roadAreas[RoadArea.RIGHT].BottomBottomOffset = -centerHeight;
                            roadAreas[RoadArea.RIGHT].BottomTopOffset = centerHeight;
                            if (ccw < centerHeight * 3 + arcLength * 2)
                            {
                                // The top arc's to falls from 1 to 0 as the ccw reach crosses it
                                // from the right end.
                                roadAreas[RoadArea.TOP].to = 1-(ccw - centerHeight * 3 - arcLength) / (arcLength);
                            }
                            else if(ccw >= centerHeight * 3 + arcLength * 2){
                                roadAreas[RoadArea.TOP].from = 0;
                                roadAreas[RoadArea.TOP].to = 0;
                                //左边的矩形的切割
                                if (ccw > centerHeight * 3 + arcLength * 2)
                                {
                                    roadAreas[RoadArea.LEFT].TopTopOffset = centerHeight;
                                    // Top-half span from centerHeight down to the car's y,
                                    // reaching 0 at a full lap.
                                    roadAreas[RoadArea.LEFT].TopBottomOffset = centerHeight - (ccw - centerHeight * 3 - arcLength * 2);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // With no straights the two arcs form the circle. The clockwise reach eats the top
                // arc from its from end, then the bottom arc from its to end; the
                // counter-clockwise reach does the reverse. Example: cw = 1000 gives TOP 1..1 and
                // BOTTOM.to = 1 - 214.6/785.3982 ≈ 0.727.
                if (cw < arcLength)
                {
                    roadAreas[RoadArea.TOP].from = cw/(arcLength);
                }
                else if (cw >= arcLength)
                {
                    roadAreas[RoadArea.TOP].from = 1;
                    roadAreas[RoadArea.TOP].to = 1;
                    if (cw < arcLength * 2)
                    {
                        roadAreas[RoadArea.BOTTOM].to = 1 - (cw - arcLength) / (arcLength);
                    }
                    else if (cw >= arcLength * 2)
                    {
                        roadAreas[RoadArea.BOTTOM].from = 0;
                        roadAreas[RoadArea.BOTTOM].to = 0;
                    }
                }

                if (ccw < arcLength)
                {
                    roadAreas[RoadArea.BOTTOM].from = ccw / (arcLength);
                }
                else if (ccw >= arcLength)
                {
                    roadAreas[RoadArea.BOTTOM].from = 1;
                    roadAreas[RoadArea.BOTTOM].to = 1;
                    if (ccw < arcLength * 2)
                    {
                        roadAreas[RoadArea.TOP].to = 1 - (ccw - arcLength) / (arcLength);
                    }
                    else if (ccw >= arcLength * 2)
                    {
                        roadAreas[RoadArea.TOP].from = 0;
                        roadAreas[RoadArea.TOP].to = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Maps a distance sub along one direction from the start (-ROAD_RADIUS, 0) to a pose,
        /// returned as a new GameObject whose angles the caller copies before destroying it. A Z
        /// angle of 0 faces up the left straight; clockwise poses turn negative across the top arc
        /// and reach 180 on the right straight. Distances past a full lap are not wrapped; the run
        /// ends once cw + ccw reaches a lap.
        /// </summary>
        private GameObject GetRot(MoveDirection direction, float sub)
        {
            var go = new GameObject();
            var centerHeight = Road.instance.centerHeight;
            var arcLength = 785.3982f;
            if (centerHeight > 0)
            {
                // Clockwise order from (-250, 0) runs as follows. Go up the left straight to y =
                // centerHeight. Take the top half-circle centred at (0, centerHeight). Go down the
                // right straight to -centerHeight. Take the bottom half-circle. Finally go up the
                // left straight back to the start. The full lap is 4·centerHeight + 2·arcLength.
                if (direction == MoveDirection.CW)
                {
                    // On the first stretch the angles keep the new object's default of zero,
                    // facing up the straight.
                    if (sub < centerHeight)
                    {
                        go.transform.localPosition = new Vector3(-GameConfig.ROAD_RADIUS, sub, 0);
                    }

                    if (sub >= centerHeight)
                    {
                        if (sub < centerHeight + arcLength)
                        {
                            // This maps arc distance to an angle from 0 to π. Halfway round the
                            // arc, angle = π/2 puts the car at (0, centerHeight + 250).
                            var angle = (sub - centerHeight) / (arcLength) * Mathf.PI;
                            go.transform.localPosition = new Vector3(-GameConfig.ROAD_RADIUS * Mathf.Cos(angle),
                                centerHeight + GameConfig.ROAD_RADIUS * Mathf.Sin(angle), 0);
                            go.transform.localEulerAngles = new Vector3(0, 0, -angle * 180 / Mathf.PI);
                        }
                        else if (sub >= centerHeight + arcLength)
                        {
                            if (sub < centerHeight * 3 + arcLength)
                            {
                                // Right straight heading down: y falls from centerHeight to
                                // -centerHeight over 2·centerHeight, facing 180.
                                go.transform.localPosition = new Vector3(GameConfig.ROAD_RADIUS, centerHeight - (sub - centerHeight - arcLength),
                                    0);
                                go.transform.localEulerAngles = new Vector3(0, 0, 180);
                            }
                            else if (sub >= centerHeight * 3 + arcLength)
                            {
                                if (sub < centerHeight * 3 + arcLength * 2)
                                {
                                    // The angle runs from π back to 0 across the bottom arc. The
                                    // pose goes from (ROAD_RADIUS, -centerHeight) to
                                    // (-ROAD_RADIUS, -centerHeight), passing the lowest point at
                                    // angle π/2.
                                    var angle = (1-(sub - 3 * centerHeight - arcLength) / (arcLength)) * Mathf.PI;
                                    go.transform.localPosition = new Vector3(-GameConfig.ROAD_RADIUS * Mathf.Cos(angle),
                                        -centerHeight - GameConfig.ROAD_RADIUS * Mathf.Sin(angle), 0);
                                    go.transform.localEulerAngles = new Vector3(0, 0, angle * 180 / Mathf.PI);
                                }
                                else if (sub >= centerHeight * 3 + arcLength * 2)
                                {
                                    // Last stretch up the left straight: y rises from
                                    // -centerHeight and reaches 0 at the full lap 4·centerHeight +
                                    // 2·arcLength.
                                    go.transform.localPosition = new Vector3(-GameConfig.ROAD_RADIUS, sub - centerHeight * 3 - arcLength*2 - centerHeight,
                                        0);
                                    go.transform.localEulerAngles = new Vector3(0, 0, 0);
                                }
                            }
                        }
                    }
                }
                else if (direction == MoveDirection.CCW)
                {
                    // Counter-clockwise poses mirror the clockwise ones across the x axis: down
                    // the left straight, along the bottom arc, up the right straight, then back
                    // across the top arc.
                    if (sub < centerHeight)
                    {
                        go.transform.localPosition = new Vector3(-GameConfig.ROAD_RADIUS, -sub, 0);
                        go.transform.localEulerAngles = new Vector3(0, 0, 0);
                    }

                    if (sub >= centerHeight)
                    {
                        if (sub < centerHeight + arcLength)
                        {
                            // Bottom arc: angle 0 at (-ROAD_RADIUS, -centerHeight) to π at
                            // (ROAD_RADIUS, -centerHeight), with the Z angle rising from 0 to 180.
                            var angle = (sub - centerHeight) / (arcLength) * Mathf.PI;
                            go.transform.localPosition = new Vector3(-GameConfig.ROAD_RADIUS * Mathf.Cos(angle),
                                -centerHeight - GameConfig.ROAD_RADIUS * Mathf.Sin(angle), 0);
                            go.transform.localEulerAngles = new Vector3(0, 0, angle * 180 / Mathf.PI);
                        }
                        else if (sub >= centerHeight + arcLength)
                        {
                            if (sub < centerHeight * 3 + arcLength)
                            {
                                go.transform.localPosition = new Vector3(GameConfig.ROAD_RADIUS, -centerHeight + (sub - centerHeight - arcLength),
                                    0);
                                go.transform.localEulerAngles = new Vector3(0, 0, 180);
                            }
                            else if (sub >= centerHeight * 3 + arcLength)
                            {
                                if (sub < centerHeight * 3 + arcLength * 2)
                                {
                                    var angle = (1-(sub - 3 * centerHeight - arcLength) / (arcLength)) * Mathf.PI;
                                    go.transform.localPosition = new Vector3(-GameConfig.ROAD_RADIUS * Mathf.Cos(angle),
                                        centerHeight + GameConfig.ROAD_RADIUS * Mathf.Sin(angle), 0);
                                    go.transform.localEulerAngles = new Vector3(0, 0, -angle * 180 / Mathf.PI);
                                }
                                else if (sub >= centerHeight * 3 + arcLength * 2 && sub > centerHeight * 3 + arcLength*2)
                                {
                                    // Final stretch down the left straight from centerHeight,
                                    // reaching y 0 at a full lap.
                                    go.transform.localPosition = new Vector3(-GameConfig.ROAD_RADIUS, centerHeight - (sub - centerHeight * 3 - arcLength*2),
                                        0);
                                    go.transform.localEulerAngles = new Vector3(0, 0, 0);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // With no straights the track is a single circle of radius 250 centred at the
                // origin, and its lap is 2·arcLength.
                if (direction == MoveDirection.CW)
                {
                    // Top half of the circle clockwise: angle 0 at the start, π/2 at (0,
                    // ROAD_RADIUS) and π at (ROAD_RADIUS, 0).
                    if (sub < arcLength)
                    {
                        var angle = sub / (arcLength) * Mathf.PI;
                        go.transform.localPosition = new Vector3(-GameConfig.ROAD_RADIUS * Mathf.Cos(angle), GameConfig.ROAD_RADIUS * Mathf.Sin(angle), 0);
                        go.transform.localEulerAngles = new Vector3(0, 0, -angle * 180 / Mathf.PI);
                    }
                    else if (sub >= arcLength)
                    {
                        if (sub < arcLength * 2)
                        {
                            // Bottom half: the angle falls from π to 0, so the pose returns to the
                            // start from the right.
                            var angle = (1 - (sub - arcLength) / (arcLength)) * Mathf.PI;
                            go.transform.localPosition = new Vector3(-GameConfig.ROAD_RADIUS * Mathf.Cos(angle), -GameConfig.ROAD_RADIUS * Mathf.Sin(angle), 0);
                            go.transform.localEulerAngles = new Vector3(0, 0, angle * 180 / Mathf.PI);
                        }
                        else if (sub >= arcLength * 2)
                        {
                            // At or past a full lap the pose snaps back to the start.
                            go.transform.localPosition = new Vector3(-GameConfig.ROAD_RADIUS, 0, 0);
                            go.transform.localEulerAngles = new Vector3(0, 0, 0);
                        }
                    }
                }
                // Counter-clockwise on the circle mirrors the clockwise poses across the x axis.
                if (direction == MoveDirection.CCW)
                {
                    if (sub < arcLength)
                    {
                        var angle = sub / (arcLength) * Mathf.PI;
                        go.transform.localPosition = new Vector3(-GameConfig.ROAD_RADIUS * Mathf.Cos(angle), -GameConfig.ROAD_RADIUS * Mathf.Sin(angle), 0);
                        go.transform.localEulerAngles = new Vector3(0, 0, angle * 180 / Mathf.PI);
                    }
                    else if (sub >= arcLength)
                    {
                        if (sub < arcLength * 2)
                        {
                            var angle = (1 - (sub - arcLength) / (arcLength)) * Mathf.PI;
                            go.transform.localPosition = new Vector3(-GameConfig.ROAD_RADIUS * Mathf.Cos(angle), GameConfig.ROAD_RADIUS * Mathf.Sin(angle), 0);
                            go.transform.localEulerAngles = new Vector3(0, 0, -angle * 180 / Mathf.PI);
                        }
                        else if (sub >= arcLength * 2)
                        {
                            go.transform.localPosition = new Vector3(-GameConfig.ROAD_RADIUS, 0, 0);
                            go.transform.localEulerAngles = new Vector3(0, 0, 0);
                        }
                    }
                }
            }

            return go;
        }

        /// <summary>
        /// Recomputes the percentage and text colour from the two reaches. Once they cover a lap it
        /// ends the sub-level as won and returns true, so Update skips moving this frame. Example:
        /// with no straights, cw 500 and ccw 285.4 give 785.4/1570.7964, which is 50%.
        /// </summary>
        private bool RefreshProgress()
        {
            float covered = cw + ccw;
            progress = Mathf.Min(100,Mathf.FloorToInt((covered / progressLength) * 100));
            progressText.transform.localScale = Vector3.one;
            progressText.SetText(progress + "%");
            // The colour goes from red (1,0,0) at 0% to yellow (1,1,0) at 50% and green (0,1,0) at
            // 100%. Green climbs over the first half and red drops over the second.
            progressText.color = new Color(1 - Mathf.Max((progress - 50),0) / 50f, Mathf.Min(progress, 50) / 50f, 0f);
            // Both the floored percentage and the raw distance must reach the lap; isRotate is
            // cleared here so later frames stop moving.
            if (progress >= 100 && covered >= progressLength)
            {
                Neuron.SubLevelEnded(true);
                isRotate = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Puts the car at the start facing up with direction CW, and rebuilds the section table
        /// and lap length for the current road. It also hides the text and stops movement;
        /// OnSubLevelReady calls it before each sub-level.
        /// </summary>
        private void Reset()
        {
            gameObject.transform.localPosition = new Vector3(-GameConfig.ROAD_RADIUS, 0, 0);
            gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
            direction = MoveDirection.CW;
            roadAreas.Clear();
            // Both arcs are 785.3982 long and start with from 0 and to 1 from the RoadPiece
            // constructor.
            roadAreas.Add(RoadArea.TOP, new RoadPiece(RoadArea.TOP, 785.3982f, 0));
            roadAreas.Add(RoadArea.BOTTOM, new RoadPiece(RoadArea.BOTTOM, 785.3982f, 0));
            // This is the base lap without straights, 2·arcLength. The straight sections add their
            // length below.
            progressLength = 1570.7964f;
            // With straights, each straight piece is 2·centerHeight long, and its Top and Bottom
            // pairs start as zero-width spans at centerHeight and -centerHeight. Example:
            // centerHeight 100 gives progressLength 1570.7964 + 400 = 1970.7964.
            if (Road.instance.centerNum > 0)
            {
                carPos = CarPosition.LEFT;
                roadAreas.Add(RoadArea.LEFT, new RoadPiece(RoadArea.LEFT, Road.instance.centerHeight*2, 0));
                roadAreas[RoadArea.LEFT].TopTopOffset = Road.instance.centerHeight;
                roadAreas[RoadArea.LEFT].TopBottomOffset = Road.instance.centerHeight;
                roadAreas[RoadArea.LEFT].BottomBottomOffset = -Road.instance.centerHeight;
                roadAreas[RoadArea.LEFT].BottomTopOffset = -Road.instance.centerHeight;
                roadAreas.Add(RoadArea.RIGHT, new RoadPiece(RoadArea.RIGHT, Road.instance.centerHeight*2, 0));
                roadAreas[RoadArea.RIGHT].TopTopOffset = Road.instance.centerHeight;
                roadAreas[RoadArea.RIGHT].TopBottomOffset = Road.instance.centerHeight;
                roadAreas[RoadArea.RIGHT].BottomBottomOffset = -Road.instance.centerHeight;
                roadAreas[RoadArea.RIGHT].BottomTopOffset = -Road.instance.centerHeight;
                progressLength += Road.instance.centerHeight * 4;
            }
            else
            {
                carPos = CarPosition.TOP;
            }
            isRotate = false;
            progressText.gameObject.SetActive(false);
        }

        /// <summary>
        /// Each tap flips the direction, but only while the car is moving; taps during a countdown
        /// or after the sub-level ends leave it unchanged.
        /// </summary>
        protected override void OnTap(Vector2 position)
        {
            base.OnTap(position);
            if (isRotate)
            {
                if (direction == MoveDirection.CW)
                {
                    direction = MoveDirection.CCW;
                } else {
                    direction = MoveDirection.CW;
                }
            }
        }

        /// <summary>
        /// Revives the car after a loss in place. cw, ccw and sub are kept, so progress resumes
        /// from where it stopped. The collider is disabled first, found even on inactive objects
        /// since the holder may still be hidden, and then the holder is shown again.
        /// </summary>
        public void Relive() {
            carTransfrom.GetComponentInChildren<BoxCollider2D>(true).enabled = false;
            carTransfrom.gameObject.SetActive(true);
            Police.instance.ReliveRePos();
            StartCoroutine(ReliveIE());
        }

        /// <summary>
        /// Plays the same countdown as OnSubLevelReady. After a further 0.2 s the police are
        /// revived, the collider and smoke come back and movement resumes.
        /// </summary>
        private IEnumerator ReliveIE() {
            Audio.instance.PlayStartSound();
            progressText.color = Color.white;
            var endScale = new Vector3(0.5f, 0.5f, 0.5f);
            progressText.gameObject.SetActive(true);
            progressText.SetText("READY");
            progressText.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
            iTween.ScaleTo(progressText.gameObject, iTween.Hash(
                "scale", Vector3.one,
                "easeType", "easeInOutExpo",
                "islocal", true, 
                "time", 0.3f));
            yield return new WaitForSeconds(0.7f);
            iTween.ScaleTo(progressText.gameObject, iTween.Hash(
                "scale", endScale,
                "easeType", "easeInOutExpo",
                "islocal", true, 
                "time", 0.2f));
            yield return new WaitForSeconds(0.25f);
            progressText.SetText("GO");
            iTween.ScaleTo(progressText.gameObject, iTween.Hash(
                "scale", Vector3.one,
                "easeType", "easeInOutExpo",
                "islocal", true, 
                "time", 0.3f));
            yield return new WaitForSeconds(0.7f);
            iTween.ScaleTo(progressText.gameObject, iTween.Hash(
                "scale", endScale,
                "easeType", "easeInOutExpo",
                "islocal", true, 
                "time", 0.2f));
            yield return new WaitForSeconds(0.2f);
            Police.instance.Relive();
            carTransfrom.GetComponentInChildren<BoxCollider2D>().enabled = true;
            carTransfrom.Find("myCar/Smoke").gameObject.SetActive(true);
            isRotate = true;
        }
    }

    //特殊区域长度，用来处理多伦区域位置的关系
    public class RoadPiece {
        /// <summary>
        /// Plain data for one track section. ChaseCar.Reset fills length (785.3982 for an arc,
        /// 2·centerHeight for a straight) and run 0. UpdateTopAndBottomArea writes from/to for arcs
        /// and the four Top/Bottom y offsets for straights.
        /// </summary>
        public RoadArea roadArea;
        public float length;
        public float run;
        public float from;
        public float to;
        public float TopTopOffset,TopBottomOffset,BottomTopOffset,BottomBottomOffset,LeftTopOffset,LeftBottomOffset;
        public bool isTemp;
        /// <summary>
        /// A new piece spans from 0 to 1 and is marked isTemp; its Top/Bottom offsets start at the
        /// float default 0 unless the caller sets them.
        /// </summary>
        public RoadPiece(RoadArea roadArea, float length, float run) {
            this.roadArea = roadArea;
            this.length = length;
            this.run = run;
            this.from = 0;
            this.to = 1;
            isTemp = true;
            LeftTopOffset = LeftBottomOffset = 0;
        }
    }
}
