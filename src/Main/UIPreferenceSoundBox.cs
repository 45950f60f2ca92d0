/*
 * Sound settings panel with BGM and voice volume sliders. Start builds a header whose back button
 * saves both values through ApplyAudioOptionsUseCase and raises InvokeClose once that emits.
 * Slider listeners keep the number labels current, and the BGM slider also changes playback volume
 * while it is dragged.
 */
using UniRx;

namespace Main {

public class UIPreferenceSoundBox : UnityEngine.MonoBehaviour
{
	[UnityEngine.SerializeField] protected SoundHolder _bgmHolder;
	[UnityEngine.SerializeField] protected SoundHolder _voiceHolder;
	
	[UnityEngine.SerializeField] protected UIHeader    _headerPrefab;

	[System.Serializable]
	public class SoundHolder
	{
		public UnityEngine.UI.Slider slider		;
		public UnityEngine.UI.Text valueText	;

		public float value {
			get { return slider.value; }
			set { slider.value = value; }
		}
	}
	
	//. Event
	public event mg.Event.EventHandler InvokeClose = () => {};

	//. MonoBehaviour
	void Start()
	{
		UnityEngine.Object.Instantiate(_headerPrefab, transform).
			Title("サウンド").
			LeftButton("戻る", true, () => {
				// Slider values are truncated to int when saved.
				new ApplyAudioOptionsUseCase().
				Execute((int)_bgmHolder.value, (int)_voiceHolder.value).
				Subscribe(_ => {
					InvokeClose();
				});
			}, true);

		var ops = App.instance.option.audioOptions;
		var audioPlayer = fentedor.Audio.AudioPlayer.Instance;

		_bgmHolder.slider.onValueChanged.AddListener((float v) => {
			_bgmHolder.valueText.text = "" + v;
			// The volume passed is a fraction of the slider range: value 50 with maxValue 100
			// gives 0.5.
			audioPlayer.UpdateVolume(v / _bgmHolder.slider.maxValue, 0f);
		});

		_voiceHolder.slider.onValueChanged.AddListener((float v) => {
			_voiceHolder.valueText.text = "" + v;
		});

		// The listeners are attached first, so a change caused by loading the saved values also
		// updates the labels and BGM volume.
		_bgmHolder.value = ops.bgmVolume;
		_voiceHolder.value = ops.voiceVolume;
	}
}

}
