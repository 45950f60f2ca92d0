/*
 * Prepares the title screen: Awake sets 30 fps, shows the navigation bar and saves 1 to
 * FirstTimeStore. The Start coroutine waits for the splash screen to finish before binding the
 * audio player and starting BGM. A fatal error opens an alert; for maintenance or a forced update,
 * its OK button sends the error type's name to the PlayMakerFSM on this object.
 */
using UnityEngine;
using UnityEngine.Rendering;
using fentedor.Audio;
using System.Collections;

namespace Main
{
    public class TitleScene : MonoBehaviour
    {
        [SerializeField] protected AudioClip _bgmAudioClip;

        // Lifecycle

        void Awake()
        {
            Application.targetFrameRate = 30;
            ApplicationChrome.navigationBarState = ApplicationChrome.States.Visible;

            new DataSource.FirstTimeStore().Save(1);
        }

        IEnumerator Start()
        {
            yield return new WaitWhile(() => !SplashScreen.isFinished);

            var option = App.instance.option.audioOptions;

            AudioPlayer.Instance
                .With(this.gameObject, option.bgmVolumeFloat, 0.0f)
                .PlayBGM(_bgmAudioClip);
        }

        void OnEnable()
        {
            App.instance.InvokeFatalError += _OnFatalError;
        }

        void OnDisable()
        {
            App.instance.InvokeFatalError -= _OnFatalError;
        }

        // Event

        protected void _OnFatalError(DataSource.FatalError error)
        {
            fentedor.Dialog.AlertDialog.Builder()
                .Title(error.title)
                .Message(error.text)
                .Positive(() =>
                {
                    switch (error.type)
                    {
                        case DataSource.FatalErrorType.MAINTENANCE:
                        case DataSource.FatalErrorType.FORCE_APP_UPDATE:
                            var fsm = GetComponent<PlayMakerFSM>();
                            // The event name is the enum member's name, such as MAINTENANCE, so
                            // the FSM needs events with those exact names; other error types send
                            // nothing.
                            fsm.Fsm.Event(error.type.ToString());
                            break;
                    }
                })
                .Build();
        }
    }
}
