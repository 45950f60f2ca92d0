/*
 * Scrolling chat log that creates one list item per talk entry under _content, using the agent or
 * user prefab by speaker. In a batch, tune-info entries also run their talk command and add a tune
 * card. After items are added, the oldest children are destroyed so that at most _limit remain.
 */
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

namespace Main {

using Command;

public class UITalkLogBox : MonoBehaviour
{
	[SerializeField] protected GameObject		_content;
	[SerializeField] protected ScrollRect		_scrollRect;
	[SerializeField] protected GameObject		_agentItemPrefab;
	[SerializeField] protected GameObject		_userItemPrefab;
	[SerializeField] protected GameObject		_tuneItemPrefab;
	/// <summary>
	/// With int.MaxValue, trimming has no practical effect until Limit is called.
	/// </summary>
	protected int			_limit = int.MaxValue;

	//. Method
	public UITalkLogBox	Limit(int limit)
	{
		_limit = limit;
		return this;
	}

	public UITalkLogBox Background(bool visible)
	{
		_scrollRect.GetComponent<Image>().enabled = visible;
		return this;
	}

	public UITalkLogBox	VerticalScroll(bool enable)
	{
		_scrollRect.vertical = enable;
		return this;
	}

	public UITalkLogBox	ClearData()
	{
		foreach (Transform t in _content.transform)
		{
			_ClearData(t);
		}

		return this;
	}

	protected void _ClearData(Transform t)
	{
		Destroy(t.gameObject);
	}

	protected void _ClearOldData(int limit)
	{
		// New items are appended last, so the first children are the oldest. Example: 23 children
		// with limit 20 removes the first 3.
		int removenum = _content.transform.childCount - limit;
		if (removenum > 0)
		{
			// The targets are gathered first so that indexes 0 to removenum-1 refer to the same
			// items while they are destroyed.
			Transform[] ts = new Transform[removenum];
			for (int i = 0, imax = removenum; i < imax; i++)
			{
				ts[i] = _content.transform.GetChild(i);
			}

			for (int i = 0, imax = removenum; i < imax; i++)
			{
				_ClearData(ts[i]);
			}
		}
	}

	public UITalkLogBox	UpdateData(TalkLogModel o, bool clearOld = true)
	{
		// An entry with no text adds nothing and does not trigger trimming.
		if (o == null || string.IsNullOrEmpty(o.saying)) { return this; };
		
		var itemPrefab = (o.speakerType == SpeakerType.AGENT) ? _agentItemPrefab : _userItemPrefab;
		var item = Instantiate(itemPrefab, _content.transform).GetComponent<UITalkLogListItem>();
		item.UpdateData(o);
		item.transform.localScale = Vector3.one;

		if (clearOld) _ClearOldData(_limit);
		return this;
	}

	public UITalkLogBox UpdateData(TalkLogModel[] ls)
	{
		for (int i=0, imax=ls.Length; i<imax; i++)
		{
			TalkLogModel model = ls[i];
			
			if (model.commandCode == (int)TalkLogModel.CommandCodeType.TUNE_INFO)
			{
			
				// Blanking the text makes the UpdateData call below skip the bubble, so only the
				// tune card is shown for these entries.
				if(model.saying.Contains("__SONG_INFO__"))
				{
					model.saying = "";
					model.voice = "";
				}
				
				var cmd = TalkCommandFactory.CreateFrom (model);

				if (cmd != null)
				{
					// The command runs with only the log entry; actor, controller and talk are
					// null.
					var bundle = new Bundle ()
					{
						actorTalkController	= null,
						actor				= null,
						talk				= null,
						talkLog				= model
					};

					cmd.Execute (bundle);
				}

				// Trimming is off for each item and runs once after the whole batch.
				UpdateData (model, false);
				UpdateTune (false);

			}
			else
			{
				UpdateData (ls[i], false);
			}
		}

		_ClearOldData(_limit);
		return this;
	}

	public UITalkLogBox	UpdateTune(bool clearOld = true)
	{
		// The tune card reads its data from TuneModel, not from a log entry.
		var item = Instantiate(_tuneItemPrefab, _content.transform).GetComponent<UITalkLogListItemTune>();
		item.UpdateData();
		item.transform.localScale = Vector3.one;

		if (clearOld) _ClearOldData(_limit);
		return this;
	}
}

}
