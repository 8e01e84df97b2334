/*
 * Loads the game tables once in Awake and serves them to the rest of the game. Level rows and car
 * rows come from CSV resources through MyCsvReader, and the global rates come from attributes of
 * the first XML node in the baseinfo resource. The player's progress is a JSON object stored under
 * USERINFO_KEY through Data. On first run a default record is written, and SetCars then adds a
 * zero entry to its cars object for each car id not already present. Callers edit userInfoJson in
 * memory and must call SaveUserInfo to persist it, while lookups by level or car id try the row at
 * id-1 first and fall back to a scan.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Boomlagoon.JSON;

namespace PriroMex
{
	public class DataBase : Essential<DataBase> 
	{	
        //차량정보
        public LevelConfig[] levelDatas;
        public CarData[] carDatas;
        public BaseInfo baseInfo;

        //유저 정보
        public const string USERINFO_KEY = "VVNFUklORk9fS0VZ";//JSON 
		
		//비디오 횟수 질렁
		public const string CAR_VIDEO_COUNT_KEY = "Q0FSX1ZJREVPX0NPVU5UX0tFWQ==";

		public const string WIN_GAME_COUNT = "V0lOX0dBTUVfQ09VTlQ=";

        public Dictionary<string, System.Object> userInfoDic;
        /// <summary>
        /// Player progress held in memory; edits reach storage only when SaveUserInfo is called.
        /// </summary>
        public JSONObject userInfoJson;

        protected override void Awake ()
		{
            base.Awake();

			/////csv파일을 이용한 방식
			TextAsset tempAsset = (TextAsset)Resources.Load ("level");
			List<string[]> levelList = MyCsvReader.ParseCSV (tempAsset.text, ',');
			if (levelList != null) {
				levelDatas = MyCsvReader.Deserialize<LevelConfig> (levelList);
			}

            //전역변수
			baseInfo = new BaseInfo ();
			tempAsset = (TextAsset)Resources.Load ("baseinfo");
			if (tempAsset != null) {
				XmlDocument xmlDoc = new XmlDocument ();
				// Turns off resolution of external DTDs and entities while the resource text is
				// parsed.
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml (tempAsset.text);
				// Numbers are parsed with the invariant culture, so "0.5" reads the same on
				// devices whose locale writes decimals with a comma.
				baseInfo.minRate = float.Parse (xmlDoc.ChildNodes [0].Attributes.GetNamedItem ("minrate").Value, CultureInfo.InvariantCulture);
				baseInfo.speedRate = float.Parse (xmlDoc.ChildNodes [0].Attributes.GetNamedItem ("speedrate").Value, CultureInfo.InvariantCulture);
				baseInfo.maxList = new List<float> ();
				// maxlist is a single comma-separated attribute; for example "10,20.5,30" becomes
				// the list [10, 20.5, 30] in that order.
				string[] tempList = xmlDoc.ChildNodes [0].Attributes.GetNamedItem ("maxlist").Value.Split (',');
				for (int i = 0; i < tempList.Length; i++) {
					baseInfo.maxList.Add (float.Parse (tempList [i], CultureInfo.InvariantCulture));
				}
			}

			tempAsset = (TextAsset)Resources.Load ("car");
			List<string[]> carList = MyCsvReader.ParseCSV (tempAsset.text, ',');
			if (carList != null) {
				carDatas = MyCsvReader.Deserialize<CarData> (carList);
			}

			//userinfo
			if (Data.HasKey (USERINFO_KEY)) {
				string tempStr = Data.LoadString (USERINFO_KEY);
				Debug.Log ("DataBase:" + tempStr);
				userInfoJson = JSONObject.Parse (tempStr);
			} else {
                userInfoJson = new JSONObject{{"level" , 1},{"sub_level" , 0},{"cars" , new JSONObject()}};
                var tempStr = userInfoJson.ToString();
				Debug.Log ("DataBase:" + tempStr);
				Data.SaveString (USERINFO_KEY, tempStr);
			}
			// Must run after both carDatas and userInfoJson are set, because it fills the cars
			// object from the car table.
			SetCars ();
        }//Awake
        
		/// <summary>
		/// Adds each car id as a string key with value 0 only when it is missing, so saved values
		/// survive; ids 1, 2, 3 against a saved {"1":5} give {"1":5,"2":0,"3":0}. Nothing is
		/// written to storage here.
		/// </summary>
		void SetCars ()
		{
			if (carDatas != null && userInfoJson != null) {
				var tempCarInfoJson = userInfoJson.GetObject ("cars");
				for (int i = 0; i < carDatas.Length; i++) {
					if (!tempCarInfoJson.ContainsKey (carDatas[i].CarId+"")) {
						tempCarInfoJson.Add (carDatas[i].CarId+"" , 0);
					}
				}
			}
		}

        /// <summary>
        /// Serializes the whole userInfoJson and stores it under USERINFO_KEY, replacing the
        /// previous record.
        /// </summary>
        public void SaveUserInfo ()
		{
			var tempStr = userInfoJson.ToString();

            Debug.Log("DataBase:" + tempStr);
			Data.SaveString(USERINFO_KEY, tempStr);
		}
	
        /// <summary>
        /// index번지에 저장된 레벨데이터를 리턴
        /// </summary>
        public LevelConfig GetLevelData (int level)
		{
            //충분할때 
            if (level > 0 && levelDatas.Length >= level && levelDatas[level-1].level == level)
            {
                return levelDatas[level-1];
            }//if
            // Reached when row level-1 is out of range or holds a different level, such as in a
            // table whose levels start at 0 or skip a number; the first row with a matching level
            // wins.
            for (int i = 0; i < levelDatas.Length; i++)
            {
                if (levelDatas[i].level == level)
                {
                    return levelDatas[i];
                }//if
            }//for
            // A level missing from the table, such as one past the last row, gets the last row, so
            // play continues on the final configuration.
            return levelDatas[levelDatas.Length-1];
	    }//GetLevelData


        /// <summary>
        /// Positional access by CSV row order, not by CarId; an index outside the array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public CarData GetCarDataByIdx(int index)
        {
            return carDatas[index];
        }
        /// <summary>
        /// With CarIds numbered 1..n in file order, id 3 is found directly at row 2 without a scan.
        /// </summary>
        public CarData GetCarDataByID(int id)
        {
            
            //충분할때 
            if (id > 0 && carDatas.Length >= id && carDatas[id-1].CarId == id)
            {
                return carDatas[id-1];
            }//if
            // Scan when row id-1 does not hold that id. Unknown ids fall back to the first car.
            for (int i = 0; i < carDatas.Length; i++)
            {
                if (carDatas[i].CarId == id)
                {
                    return carDatas[i];
                }//if
            }//for
            //최초값 리턴
            return carDatas[0];
        }

        void AsyncInitialize()
        {
            StartCoroutine(loader());
        }
        /// <summary>
        /// Reads baseinfo.txt and then level.csv from the streaming assets folder with WWW and
        /// parses them the same way Awake does. Car data is not reloaded here.
        /// </summary>
        IEnumerator loader()
        {

            //전역 변수
            string tempPath = "file://" + Application.streamingAssetsPath + "/" + "baseinfo.txt";
            WWW file = new WWW(tempPath);
            yield return file;
            // Keeps waiting frame by frame if the request is still not done after the yield.
            while (!file.isDone)
            {
                yield return new WaitForEndOfFrame();
            }//while
            var text = file.text;//텍스트 가져오기 

            baseInfo = new BaseInfo();
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(text);
            baseInfo.minRate = float.Parse(xmlDoc.ChildNodes[0].Attributes.GetNamedItem("minrate").Value, CultureInfo.InvariantCulture);
            baseInfo.speedRate = float.Parse(xmlDoc.ChildNodes[0].Attributes.GetNamedItem("speedrate").Value, CultureInfo.InvariantCulture);
            baseInfo.maxList = new List<float>();
            string[] tempList = xmlDoc.ChildNodes[0].Attributes.GetNamedItem("maxlist").Value.Split(',');
            for (int i = 0; i < tempList.Length; i++)
            {
                baseInfo.maxList.Add(float.Parse(tempList[i], CultureInfo.InvariantCulture));
            }


            //레벨 정보
            tempPath = "file://" + Application.streamingAssetsPath + "/" + "level.csv";
            WWW levelFile = new WWW(tempPath);
            yield return levelFile;
            while (!levelFile.isDone)
            {
                yield return new WaitForEndOfFrame();
            }//while
            text = levelFile.text;//텍스트 가져오기 

            List<string[]> levelList = MyCsvReader.ParseCSV(text, ',');
            if (levelList != null)
            {
                levelDatas = MyCsvReader.Deserialize<LevelConfig>(levelList);
            }

            // Runs only after both files above have been read and parsed.
            Neuron.Initialize();
        }
	}//class Database
}//namespace PriroMex
