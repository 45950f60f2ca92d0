/*
 * On subscription, clamps both volumes into 0 to 100, writes them into the shared options' audio
 * settings, saves through OptionsStore and emits one Unit.
 */
using System;
using UniRx;
using UnityEngine;
using Main.DataSource;

namespace Main
{
    public class ApplyAudioOptionsUseCase
    {
        public IObservable<Unit> Execute(int bgmVolume, int voiceVolume)
        {
            return Observable.Create<Unit>(observer => {
                OptionsModel model = App.instance.option;
                // Out-of-range input is clamped rather than rejected; for example -5 becomes 0 and
                // 130 becomes 100 before saving.
                if (bgmVolume < 0)
                {
                    bgmVolume = 0;
                }
                else
                if (100 < bgmVolume)
                {
                    bgmVolume = 100;
                }
                if (voiceVolume < 0)
                {
                    voiceVolume = 0;
                }
                else
                if (100 < voiceVolume)
                {
                    voiceVolume = 100;
                }
                // The audio settings object is changed in place on the same model that is then
                // saved.
                AudioOptionsModel audioOptions = model.audioOptions;
                audioOptions.bgmVolume = bgmVolume;
                audioOptions.voiceVolume = voiceVolume;
                new OptionsStore().Save(model);
                observer.OnNext(Unit.Default);
                observer.OnCompleted();
                return Disposable.Empty;
            });
        }
    }
}
