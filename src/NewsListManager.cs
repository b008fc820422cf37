/*
 * Rebuilds the news list each time it is enabled. It shows the newest stocked headlines first, up
 * to NEWS_COUNT_MAX of them, and tapping a row opens that item's URL.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class NewsListManager : GridPanelBase {
	void OnEnable(){
		this.ClearList();
		var data = Singleton<NewsHeadlineManager>.Instance.StockedNews.OrderByDescending(n => n.PostDate).Take(NewsHeadlineManager.NEWS_COUNT_MAX).ToList();

		foreach(var news in data){
			var row = this.AddNewRow(new RowDataBase(),this.RowPrefab);
			// Old listeners are removed first, so the row opens only this news item's URL.
			row.GetComponent<Button>().onClick.RemoveAllListeners();
			row.GetComponentInChildren<Text>().text = news.Title;
			row.GetComponent<Button>().onClick.AddListener(()=>{
				WebHelper.OpenURL(news.TargetURL);
			});
		}
	}
}
