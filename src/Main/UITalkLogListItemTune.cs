/*
 * Tune card in the chat log that copies the current track and artist from TuneModel and opens the
 * track's page when its button is tapped.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Main {
public class UITalkLogListItemTune : MonoBehaviour
{
	[SerializeField] protected Text _TrackNameText;
	[SerializeField] protected Text _ArtistNameText;
	[SerializeField] protected Button _iTunesButton;

	private string _trackName;
	private string _artistName;
	private string _trackViewURL;

	//. Method
	public void UpdateData()
	{
		_trackName	 = TuneModel.instance.TrackName;
		_artistName	 = TuneModel.instance.ArtistName;
		_trackViewURL = TuneModel.instance.TrackViewURL;
		
		_TrackNameText.text = _trackName;
		_ArtistNameText.text = _artistName;

		// The lambda reads the URL field, and each call adds another click listener.
		_iTunesButton.onClick.AddListener(() => {
			Application.OpenURL(_trackViewURL);
		});
	}
}

}
