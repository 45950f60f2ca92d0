/*
 * Preference entries share a title and a type string; the web kind adds a url, and the sound kind
 * adds nothing.
 */
namespace Main
{
    public class PreferenceItemModel
    {
        public string title;
        public string type;

    }

    public class PreferenceWebItemModel : PreferenceItemModel
    {

        public string url;

    }

    public class PreferenceSoundItemModel : PreferenceItemModel
    {
        
    }
}
