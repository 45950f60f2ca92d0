/*
 * Applies track info from a command's JSON to the shared TuneModel and tells the talk controller
 * to show it. A new artist or track replaces the model's names and URLs and turns autoplay on; the
 * same pair only shows the box again, without autoplay. The JSON comes from the talk when there is
 * one, otherwise from the talk log entry.
 */
using System;
using UnityEngine;
using System.Text;

namespace Main.Command
{
	public class TuneCommand : ITalkCommand
	{
		public TuneCommand ()
		{
		}

		public void Execute (Bundle bundle)
		{
			string jsonData = null;
			if (null != bundle.talk) {
				jsonData = bundle.talk.data.commandData;
			} else {
				jsonData = bundle.talkLog.commandData;
			}

			var data = JsonUtility.FromJson<TuneCommand.CommandData> (jsonData);
			if (null == data) {
				return;
			}

			// Both names must equal the model's current values, by ordinal case-sensitive string
			// equality, to count as the same track.
			if (true != sameArtistNameAndTrackNameCheck(data.artistName, data.trackName)) {
				TuneModel.instance.ArtistName = data.artistName;
				TuneModel.instance.TrackName = data.trackName;

				TuneModel.instance.PreviewURL = downloadAudioUrl (data.previewURL);

				TuneModel.instance.TrackViewURL = affiliateConvertUrl (data.trackViewURL);
				TuneModel.instance.BoxVisible = true;
				//Talkで再生した時のみTune口上として扱う
				TuneModel.instance.TuneTalk = null != bundle.talk;
				TuneModel.instance.AutoPlay = true;
			} else {
				TuneModel.instance.BoxVisible = true;
				TuneModel.instance.TuneTalk = false;
				TuneModel.instance.AutoPlay = false;
			}
			// The controller may be null; the model has already been updated either way.
			if(null != bundle.actorTalkController){
				bundle.actorTalkController.TuneInfo();
			}
		}

		private string affiliateConvertUrl(string url)
		{
			// The suffix begins with '&' and is appended as is, with no '?' added.
			string commission = "&app=itunes&at=AFFILIATE_TOKEN";

			Debug.Log ("[LOG]Before Convert URL : " + url);

			StringBuilder sb = new StringBuilder(url);

			sb.Append (commission);

			Debug.Log ("[LOG]After Convert URL : " + sb);

			return sb.ToString();
		}

		private string downloadAudioUrl(string url)
		{
			string downloadUrl = DataSource.ApiSettings.data.baseUrl;
			// Drops the last three characters of the configured base URL. A 30-character base
			// keeps its first 27, and a base shorter than three characters makes Substring throw.
			downloadUrl = downloadUrl.Substring (0, downloadUrl.Length-3);
			downloadUrl = downloadUrl + "aac2mp3?url=" + url;
			Debug.Log ("[LOG]DOWNLOAD AUDIO URL : " + downloadUrl);

			return downloadUrl;
		}

		private bool sameArtistNameCheck(string newArtistName)
		{
			if (TuneModel.instance.ArtistName == newArtistName) {
				return true;
			} else {
				return false;
			}
		}

		private bool sameTrackNameCheck(string newTrackName)
		{
			if (TuneModel.instance.TrackName == newTrackName) {
				return true;
			} else {
				return false;
			}
		}

		private bool sameArtistNameAndTrackNameCheck(string newArtistName, string newTrackName)
		{
			if (true == sameArtistNameCheck (newArtistName) && true == sameTrackNameCheck (newTrackName)) {
				return true;
			} else {
				return false;
			}
		}
			
		public class CommandData
		{
			public string artistName = string.Empty;
			public string trackName = string.Empty;
			public string previewURL = string.Empty;
			public string trackViewURL = string.Empty;
		}
	}
}
