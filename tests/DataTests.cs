/*
 * Checks the game's data loading, its table lookups, the level speed rules, the analytics settings
 * and the store inside this process, stepping the engine with GameRun.Frames instead of running
 * the built game. Most checks go through WithDataBase, which builds the DataBase singleton from
 * the bundled resources and hands it to the check. Afterwards it destroys that object and deletes
 * the save key unless a save was already there. Each test destroys the objects it made in a
 * finally block, and the culture test restores the thread's culture the same way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using PriroMex;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// The game's data (the CSV reader, DataBase's lookups, LevelInfo's speeds), Analytics' values
    /// and the Store over the billing stand-in, in-process.
    /// </summary>
    public class DataTests
    {
        /// <summary>
        /// Records each product name passed to OnPurchased, in arrival order, so the store test can
        /// see which purchases reached the neurons.
        /// </summary>
        private sealed class PurchaseListener : Neuron
        {
            public readonly List<string> heard = new List<string>();

            protected override void OnPurchased(string product)
            {
                heard.Add(product);
            }
        }

        /// <summary>
        /// Null entries are skipped, such as premium?.gameObject when the store test stops before
        /// Premium.Setup has run.
        /// </summary>
        private static void DestroyAll(params Object[] objects)
        {
            foreach (Object o in objects)
            {
                if (o != null)
                {
                    Object.DestroyImmediate(o);
                }
            }
        }

        /// <summary>Runs the check on a DataBase loaded from Resources, then removes it and the save it made.</summary>
        private static void WithDataBase(Action<DataBase> check)
        {
            // Read before Setup because Setup can write this key. The finally block then deletes
            // the key only when the test created it, and leaves an earlier save as it was.
            bool hadSave = PlayerPrefs.HasKey(DataBase.USERINFO_KEY);
            DataBase.Setup();
            try
            {
                check(DataBase.instance);
            }
            finally
            {
                DestroyAll(DataBase.instance.gameObject);
                if (!hadSave)
                {
                    PlayerPrefs.DeleteKey(DataBase.USERINFO_KEY);
                }
            }
        }

        [Fact]
        public void ParseCsvGivesRowsHeaderFirstAcrossLineEndsAndBlankLines()
        {
            // The input mixes "\r\n" and "\n" endings and has an empty line and a line of two
            // spaces. The check expects three rows, so both blank lines are dropped, no "\r" stays
            // on "a b", and the final "\n" adds no row.
            var rows = MyCsvReader.ParseCSV("level,name\r\n1,a b\r\n\r\n  \n2,c\n", ',');

            Assert.Equal(3, rows.Count);
            Assert.Equal(new[] { "level", "name" }, rows[0]);
            Assert.Equal(new[] { "1", "a b" }, rows[1]);
            Assert.Equal(new[] { "2", "c" }, rows[2]);
        }

        [Fact]
        public void CsvBaseInfoAndJsonNumbersUseTheInvariantCulture()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // In fr-FR the decimal separator is a comma, so "0.25" or 1.5 handled through the
            // current culture would fail to parse or print as "1,5". The checks pass only if the
            // reader and JsonValue use invariant formatting.
            CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
            try
            {
                // The header lists the columns in an order unlike the fields' (center_num first),
                // so the fields must be matched by header name. In the first row, center_num is 2
                // and level is 7.
                var levels = MyCsvReader.Deserialize<LevelConfig>(MyCsvReader.ParseCSV(
                    "center_num,speed,level,min_base,sub_level,max_turn\n2,0.25,7,1.5,4,3\n0,1,8,0,1,1", ','));
                Assert.Equal(2, levels.Length);
                Assert.Equal((7, 4, 3, 0.25f, 1.5f, 2), (levels[0].level, levels[0].sub_level, levels[0].max_turn, levels[0].speed, levels[0].min_base, levels[0].center_num));
                Assert.Equal(8, levels[1].level);

                // The colour 43A047 stays a string, while CarId, unlock and count become ints.
                var cars = MyCsvReader.Deserialize<CarData>(MyCsvReader.ParseCSV("color,CarId,name,unlock,count,item\n43A047,3,Jeep,2,1,car3", ','));
                Assert.Equal(("43A047", 3, "Jeep", 2, 1, "car3"), (cars[0].color, cars[0].CarId, cars[0].name, cars[0].unlock, cars[0].count, cars[0].item));

                // These values come from the bundled base-info data and must still read as 0.9,
                // 1.1 and 0.8 under fr-FR.
                WithDataBase(db => Assert.Equal((0.9f, 1.1f, 0.8f), (db.baseInfo.minRate, db.baseInfo.speedRate, db.baseInfo.maxList[3])));
                Assert.Equal("1.5", new Boomlagoon.JSON.JsonValue(1.5).ToString());
            }
            finally
            {
                // Restoring in finally keeps fr-FR from leaking to later code on this thread when
                // an assertion fails.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void GetLevelDataFindsTheRowScansAnOutOfOrderTableAndFallsBackToTheLastRow()
        {
            WithDataBase(db =>
            {
                Assert.Equal((3, 3, 1), (db.GetLevelData(3).level, db.GetLevelData(3).sub_level, db.GetLevelData(3).center_num));
                // Levels 99 and 0 are absent from the bundled table, and both give level 10, its
                // last row.
                Assert.Equal(10, db.GetLevelData(99).level);
                Assert.Equal(10, db.GetLevelData(0).level);

                // The rows are out of order (2, 1, 3). Level 1 is found at index 1 and level 2 at
                // index 0, so the match is on the level field, not on the position. Level 7 is
                // absent and falls back to the last element, here level 3.
                db.levelDatas = new[] { new LevelConfig { level = 2 }, new LevelConfig { level = 1 }, new LevelConfig { level = 3 } };
                Assert.Same(db.levelDatas[1], db.GetLevelData(1));
                Assert.Same(db.levelDatas[0], db.GetLevelData(2));
                Assert.Same(db.levelDatas[2], db.GetLevelData(7));
            });
        }

        [Fact]
        public void GetCarDataByIdFindsTheRowScansAnOutOfOrderTableAndFallsBackToTheFirstCar()
        {
            WithDataBase(db =>
            {
                Assert.Equal(("Jeep", "car3"), (db.GetCarDataByID(3).name, db.GetCarDataByID(3).item));
                // Ids 99 and 0 are absent, and both give CarId 1, the first car.
                Assert.Equal(1, db.GetCarDataByID(99).CarId);
                Assert.Equal(1, db.GetCarDataByID(0).CarId);

                // Id 4 is absent and gives index 0, which holds CarId 2. So the fallback for cars
                // is the first element by position, not the car with id 1.
                db.carDatas = new[] { new CarData { CarId = 2 }, new CarData { CarId = 1 }, new CarData { CarId = 5 } };
                Assert.Same(db.carDatas[1], db.GetCarDataByID(1));
                Assert.Same(db.carDatas[2], db.GetCarDataByID(5));
                Assert.Same(db.carDatas[0], db.GetCarDataByID(4));
            });
        }

        [Fact]
        public void LevelInfoSpeedGrowsWithCentreRowsAndCompoundsEachSubLevel()
        {
            WithDataBase(db =>
            {
                // Level 5: speed 0.25 laps a second, 2 centre rows; baseinfo's speedrate is 1.1.
                var level = new LevelInfo(5);
                // Values of the level 5 row, with the first sub-level current.
                Assert.Equal((3, 3, 2, 1), (level.sub_level, level.max_turn, level.center_num, level.cur_sub_level));
                // The speed is (centre rows × 120 + 1570.7964) × laps per second. 1570.7964 is
                // 2π·250, the lap of the round track, so this is 1810.7964 × 0.25 ≈ 452.699.
                Assert.Equal((2 * 120 + 1570.7964f) * 0.25f, level.speed, 3);

                // Two steps take cur_sub_level from 1 to 3, and each step multiplies the speed by
                // speedrate 1.1. So 452.699 × 1.21 ≈ 547.766, and ori_speed becomes 0.25 × 1.21 =
                // 0.3025.
                level.ToNextSubLevel();
                level.ToNextSubLevel();
                Assert.Equal(3, level.cur_sub_level);
                Assert.Equal((2 * 120 + 1570.7964f) * 0.25f * 1.21f, level.speed, 2);
                Assert.Equal(0.25f * 1.21f, level.ori_speed, 4);
            });
        }

        [Fact]
        public void AnalyticsFallsBackToGameConfigAndReadsRemoteValues()
        {
            // Without a remote value the GameConfig constants come back, and a key neither side
            // knows gives 0.
            Assert.Equal(GameConfig.RATE_FREQUENCY, Analytics.GetConfigValuesByKey("rate_frequency"));
            Assert.Equal(GameConfig.AD_FIRST, Analytics.GetAdsValuesByKey("ad_first"));
            Assert.Equal(0, Analytics.GetConfigValuesByKey("no_such_setting"));

            // Keys that the game never reads, so the remote values change nothing else.
            GameAnalyticsSDK.GameAnalytics.SetRemoteConfig("rain_bow_count", "7");
            // The remote "7" is read as the number 7, but "wide" is no number, so road_width falls
            // back to GameConfig.ROAD_WIDTH instead of failing.
            GameAnalyticsSDK.GameAnalytics.SetRemoteConfig("road_width", "wide");
            Assert.Equal(7, Analytics.GetAdsValuesByKey("rain_bow_count"));
            Assert.Equal(GameConfig.ROAD_WIDTH, Analytics.GetConfigValuesByKey("road_width"));
        }

        /// <summary>The one test that marks a product paid (the store's paid set is never cleared).</summary>
        [Fact]
        public void StoreDeclinesUnpaidBuysAndAPaidOneRaisesPurchasedAndRemovesThePremiumOffers()
        {
            Store.Setup();
            Premium premium = null;
            var listener = new GameObject("listener").AddComponent<PurchaseListener>();
            // The objects PremiumButton and DealPopup need: a Button with an Image child, and one
            // object carrying a CanvasGroup and a Button that serves as the popup's background,
            // panel and both of its buttons.
            var button = new GameObject("premiumButton", typeof(Button));
            new GameObject("icon", typeof(Image)).transform.SetParent(button.transform);
            var deal = new GameObject("DealPopup", typeof(CanvasGroup));
            var dealParts = new GameObject("parts", typeof(CanvasGroup), typeof(Button));
            try
            {
                // Two frames let the store finish its initialisation before its state and the
                // price are read.
                GameRun.Frames(2);
                Assert.True(Store.IsInitialized());
                Assert.Equal("$2.99", Store.GetLocalizedProductPrice(ProductIds.PREMIUM));

                // Nothing has marked this product paid yet, so the buy is declined. It stays
                // unowned and no neuron hears OnPurchased.
                Store.Buy(ProductIds.PREMIUM_DEAL);
                GameRun.Frames(2);
                Assert.False(Store.IsOwned(ProductIds.PREMIUM_DEAL));
                Assert.Empty(listener.heard);

                // The offers are made while the player is not premium (DealPopup's fields set before its Awake),
                // and before Premium registers: only its priority lets it hear of the purchase first.
                PremiumButton premiumButton = button.AddComponent<PremiumButton>();
                // Deactivated first, so Awake waits for SetActive(true) instead of running inside
                // AddComponent before the fields below are assigned.
                deal.SetActive(false);
                DealPopup popup = deal.AddComponent<DealPopup>();
                popup.background = dealParts.GetComponent<CanvasGroup>();
                popup.panel = dealParts.transform;
                popup.buyButton = popup.noThanksButton = dealParts.GetComponent<Button>();
                deal.SetActive(true);
                Assert.False(Premium.IsPremium());
                Premium.Setup();
                premium = Premium.instance;

                // Marking the product paid makes the next buy of it succeed.
                StoreAccount.MarkPaid(ProductIds.PREMIUM_DEAL);
                Store.Buy(ProductIds.PREMIUM_DEAL);
                GameRun.Frames(2);
                Assert.True(Store.IsOwned(ProductIds.PREMIUM_DEAL));
                // The id the neurons hear is remove_ads_low, the same one the store's log names
                // for the deal.
                Assert.Equal(new[] { "remove_ads_low" }, listener.heard);
                Assert.True(Premium.IsPremium());
                // Both offers must be destroyed by the purchase, which the engine's Object
                // equality reports as equal to null.
                Assert.True(premiumButton == null, "the premium button outlived the purchase");
                Assert.True(popup == null, "the deal popup outlived the purchase");
            }
            finally
            {
                // Runs even when an assertion fails. A null premium (Setup not reached) is skipped
                // by DestroyAll.
                DestroyAll(listener.gameObject, button, deal, dealParts, premium?.gameObject, Store.instance.gameObject);
            }
        }
    }
}
