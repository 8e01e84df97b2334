/*
 * Shows the sub-level progress row for a level, with its number in "from" and the next number in
 * "to". The slots are children of itemRoot named 1 to MAX_LEVEL_COUNT, each with BG, OK and Best
 * children. RefreshView sizes the row to the level's sub-level count, and MarkDone ticks the
 * completed sub-levels. The last sub-level won, persisted under LAST_SUB_LEVEL_KEY, carries the
 * Best marker until the level is won.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PriroMex
{
	public class ProgressBar : Singleton<ProgressBar>
	{
		public GameObject itemRoot;
		public RectTransform bgRT;
		public Text from;
		public Text to;

		public int MAX_LEVEL_COUNT = 5;

		public const string LAST_SUB_LEVEL_KEY = "TEFTVF9TVUJfTEVWRUxfS0VZ";

		/// <summary>
		/// Last sub-level won in the current level; 0 after a level win or when nothing is stored.
		/// </summary>
		private int recordSubLevel;

		private void Start()
		{
			recordSubLevel = Data.LoadInt(LAST_SUB_LEVEL_KEY);
		}

        private void RefreshView(int totalCount)
		{
			// Slots with no matching child object are skipped.
			for (int i = 1; i <= MAX_LEVEL_COUNT; i++) 
			{
				Transform t = itemRoot.transform.Find(i + "");
				if (t != null)
				{
					if (i <= totalCount)
					{
						t.gameObject.SetActive(true);
						t.Find("BG").gameObject.SetActive(true);
						t.Find("OK").gameObject.SetActive(false);
						t.Find("Best").gameObject.SetActive(false);
					}
					else 
					{
						t.gameObject.SetActive(false);
					}

					if (i == recordSubLevel)
					{
						t.Find("Best").gameObject.SetActive(true);
					}
				}
			}

			// The row grows 45 units per sub-level, and the background adds 125. Example: 3
			// sub-levels give a 135-wide row and a 260-wide background.
			itemRoot.GetComponent<RectTransform>().sizeDelta = new Vector2(45 * totalCount, 50);
			bgRT.sizeDelta = new Vector2(125 + 45 * totalCount, 66);
		}

		private void MarkDone()
		{
			for (int i = 1; i <= Neuron.GetCurrentSubLevel(); i++)
			{
				Transform t = itemRoot.transform.Find(i + "");
				if (t != null)
				{
					t.gameObject.SetActive(true);
					t.Find("BG").gameObject.SetActive(false);
					t.Find("OK").gameObject.SetActive(true);
					t.Find("Best").gameObject.SetActive(false);
				}
			}
		}

		protected override void OnRefresh(LevelInfo level)
		{
			base.OnRefresh(level);

			itemRoot.SetActive(true);
			RefreshView(level.sub_level);
			from.text = ((int)level).ToString();
			to.text = ((int)level + 1).ToString();
			GetComponent<CanvasGroup>().alpha = 1;
		}

		protected override void OnLevelStarted()
		{
			base.OnLevelStarted();
		}

		protected override void OnLevelEnded(bool win)
		{
			base.OnLevelEnded(win);
			if (win)
			{
                recordSubLevel = 0;
                Data.SaveInt(LAST_SUB_LEVEL_KEY, 0);
			}
		}
		
		protected override void OnSubLevelStarted(int subLevel)
		{
			base.OnSubLevelStarted(subLevel);
		}

		protected override void OnSubLevelEnded(bool win)
		{
			base.OnSubLevelEnded(win);
			if (win)
			{
				MarkDone();
                recordSubLevel = Neuron.GetCurrentSubLevel();
                Data.SaveInt(LAST_SUB_LEVEL_KEY, recordSubLevel);
            }
		}

		protected override void OnShowSelectCar()
		{
			base.OnShowSelectCar();
			// Reads the level from userInfoJson and looks up its sub-level count in the level
			// data.
			int level = (int)Singleton<DataBase>.instance.userInfoJson.GetNumber("level");
			LevelConfig levelData = Singleton<DataBase>.instance.GetLevelData(level);
			itemRoot.SetActive(true);
			RefreshView(levelData.sub_level);
			from.text = level.ToString();
			to.text = (level + 1).ToString();
		}
	}
}
