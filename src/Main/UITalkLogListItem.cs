/*
 * Fills one chat bubble from a log entry. Text containing @n@ is a sticker, with n counting from 1
 * into the loaded bundle's sprites. A valid index replaces the text with that sprite; an
 * out-of-range number shows the raw text. Agent entries also load an icon by agent id.
 */
using System.Text.RegularExpressions;

using UnityEngine;
using UnityEngine.UI;

namespace Main {

public class UITalkLogListItem : MonoBehaviour
{
	[SerializeField] protected Image _iconImage;
	[SerializeField] protected Image _contentImage;
	[SerializeField] protected Text _messageText;
	[SerializeField] protected Text _timeText;

	//. Method
	public void UpdateData(TalkLogModel o)
	{
		if( Regex.IsMatch(o.saying, "@[0-9]+@") )
		{
			Match match = Regex.Match(o.saying, "@([0-9]+)@");
			int index;
			// A number too large for an int is out of range too.
			index = int.TryParse(match.Groups[1].Value, out index) ? index - 1 : -1;

			var bundle = AssetBundleModel.instance.assetBundle;

			if(bundle != null){
				Sprite[] bundleAssets = bundle.LoadAssetWithSubAssets<Sprite>(bundle.name);

				// Example: @1@ gives index 0, the first sprite; @0@ gives -1 and falls back to the
				// text.
				if( index >= bundleAssets.Length || index < 0 )
				{
					_messageText.text = o.saying;
				}
				else
				{
					Sprite sp = bundleAssets[index];

					//. テキストはスプライト表示に置き換えるので、
					//. numText は「スプライトの大きさ分の改行 + スペース」で作らないと表示崩れます。
					string spaces = string.Empty, newLines = "            \n";

					for( int i = 0; i < 3; ++i )
					{
						spaces += newLines;
					}

					_messageText.text = spaces;
					_contentImage.sprite = sp;
					_contentImage.SetNativeSize();
				}
			}else{
				// With no sticker bundle loaded, an error message is shown instead of the text.
				_messageText.text = "スタンプ読み込みエラー";
			}
		}
		else
		{
			_messageText.text = o.saying;
		}

		_timeText.text = "" + o.dateTimeString;

		if (o.speakerType == SpeakerType.AGENT)
		{
			var agentId = o.agentId.ToLower();
			// Agent id ABC loads Image/Icon/main_chara_icon_abc from Resources.
			var path = "Image/Icon/main_chara_icon_" + agentId;
			_iconImage.sprite = Resources.Load<Sprite>(path);
		}
	}
}

}
