using System;

namespace Main
{
    /// <summary>
    /// The app options kept in PlayerPrefs.
    /// </summary>
    [Serializable]
    public class OptionsModel
    {
        public AudioOptionsModel audioOptions = new AudioOptionsModel();
        public AgentOptionsModel agentOptions = new AgentOptionsModel();
        public TutorialOptionsModel tutorialOptions = new TutorialOptionsModel();
    }
}
