/*
 * Sets up the main stage: caps the frame rate at 30, binds the shared audio player to this object
 * with the saved BGM volume, and plays the night clip when the login's isNightTime flag is set,
 * otherwise the morning clip, which is also used with no login. A login change replays the BGM,
 * and a fatal error logs out and loads TitleScene. Handlers attach in OnEnable and detach in
 * OnDisable, so App does not call into a disabled scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Main.DataSource;
using fentedor.Audio;
using mg.Event;

namespace Main
{
    public class StageScene : MonoBehaviour
    {
        public enum ViewType
        {
            TALK,
            TALK_LOG
        }

        [SerializeField] protected AudioClip _morningBgmClip;
        [SerializeField] protected AudioClip _nightBgmClip;

        // Lifecycle

        void Awake()
        {
            Application.targetFrameRate = 30;

            var option = App.instance.option.audioOptions;
            AudioPlayer.Instance
                .With(this.gameObject, option.bgmVolumeFloat, 0.0f);

            _PlayBGM();
        }

        void OnEnable()
        {
            App.instance.InvokeFatalError += _OnFatalError;
            App.instance.user.InvokeLoginChanged += _OnLoginChanged;
        }

        void OnDisable()
        {
            App.instance.InvokeFatalError -= _OnFatalError;
            App.instance.user.InvokeLoginChanged -= _OnLoginChanged;
        }

        // Event

        protected void _OnFatalError(FatalError error)
        {
            Debug.Log("* Fatal error @StageScene");

            new LogoutUseCase().Execute();

            SceneManager.LoadSceneAsync("TitleScene");
        }

        protected void _OnLoginChanged(LoginModel login)
        {
            if (login == null)
            {
                return;
            }

            _PlayBGM();
        }

        protected void _PlayBGM()
        {
            var login = App.instance.user.login;

            var clip = (login != null && login.isNightTime) ?
                _nightBgmClip : _morningBgmClip;

            AudioPlayer.Instance.PlayBGM(clip);
        }
    }
}
