/*
 * Turns a talk line into an AudioClip. It checks that voice is enabled and the line has text, then
 * finds the speech preset for the agent and emotion. It sends the text to VoiceApi and decodes the
 * base64 speech into PCM audio. Every failure goes to OnError rather than being thrown.
 */
using System;
using UniRx;
using UnityEngine;
using Main.DataSource;
using fentedor.Util;

namespace Main
{
    public class GetVoiceUseCase
    {
        public IObservable<AudioClip> Execute(TalkLogModel talkLogModel)
        {
            return Observable.Create<AudioClip>(observer => {
                OptionsModel option = App.instance.option;
                // Disabled voice and an empty saying both end in an error with no message, so
                // subscribers handle no-voice cases on the error path.
                if (!option.audioOptions.voiceEnabled)
                {
                    observer.OnError(new Exception());
                    return Disposable.Empty;
                }
                if (string.IsNullOrEmpty(talkLogModel.saying))
                {
                    observer.OnError(new Exception());
                    return Disposable.Empty;
                }
                AITalkPresetMaster aitMaster = AITalkPresetMasterRepository.instance.FindBy(talkLogModel.agentId, talkLogModel.emotionCode);
                if(aitMaster == null)
                {
                    observer.OnError(new Exception("Master Error : " + talkLogModel.agentId));
                    return Disposable.Empty;
                }
                Debug.Log("[LOG]GetVoiceUseCase : " + talkLogModel.voice);
                // A separate voice text, when set, is sent instead of the saying.
                string sendText = !string.IsNullOrEmpty(talkLogModel.voice) ? talkLogModel.voice : talkLogModel.saying;
                new VoiceApi().Execute(sendText, aitMaster).Subscribe(data => {
                    byte[] bytes;
                    try
                    {
                        bytes = Convert.FromBase64String(data.speech);
                    }
                    catch (Exception e)
                    {
                        // A missing or malformed payload is passed to the subscriber as an error.
                        observer.OnError(e);
                        return;
                    }
                    // An empty decoded payload is also an error, so OnNext fires only for a
                    // converted clip.
                    if (bytes != null && bytes.Length > 0)
                    {
                        try
                        {
                            // A conversion failure is caught and forwarded, so OnCompleted never
                            // follows an error here.
                            AudioClip audio = PCMUtil.ConvertToAudioClip(bytes);
                            observer.OnNext(audio);
                            observer.OnCompleted();
                        }
                        catch (Exception e)
                        {
                            observer.OnError(e);
                        }
                    }
                    else
                    {
                        observer.OnError(new Exception());
                    }
                }, error => {
                    observer.OnError(error);
                });
                return Disposable.Empty;
            });
        }
    }
}
