/*
 * One tappable sticker that raises its @n@ id text when clicked.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Main {

public class UITalkStickerItem : MonoBehaviour, IPointerClickHandler
{
	[SerializeField] protected Image		_stickerImage;

	protected string	_sendStickerId;
	

	//. Event
	public event mg.Event.EventHandler<string>	InvokeStickerItemSend = (string a) => {};

	//. Method
	public void UpdateData(Sprite sp)
	{
		_stickerImage.sprite = sp;

		var name = sp.name;
		var parts = name.Split('_');
		// Sprite names must be prefix_number: a sprite named sticker_0 gives @1@, the 1-based
		// index that UITalkLogListItem maps back to the sprite.
		_sendStickerId = "@" + (int.Parse(parts[1]) + 1) + "@";
	}

	public void OnPointerClick(PointerEventData ped)
	{
		this.InvokeStickerItemSend(_sendStickerId);
	}
}

}
