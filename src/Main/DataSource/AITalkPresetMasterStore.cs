/*
 * Builds voice presets from a master table by handing its path and a row-mapping lambda to
 * CSVLoader. The lambda fills a nested preset and its emotion weights from columns three to nine.
 */
using System.Globalization;

namespace Main.DataSource
{
    /// <summary>
    /// Reads voice presets; each row needs ten columns, numbers written with a decimal point.
    /// </summary>
    public class AITalkPresetMasterStore
    {
        public AITalkPresetMasterStore()
        {
        }

        /// <summary>
        /// Creates a new loader on each call, and the store keeps no results.
        /// </summary>
        public AITalkPresetMaster[] Load()
        {
            var loader = new fentedor.DataSource.CSVLoader();
            return loader.Execute<AITalkPresetMaster>("Data/Master/AITalkPresetMaster", p =>
            {
                // Floats use the invariant culture, so "0.8" parses the same on a machine whose
                // locale writes "0,8"; the int columns use the current culture. A short row or an
                // unparsable cell throws inside this lambda.
                return new AITalkPresetMaster
                {
                    id = int.Parse(p[0]),
                    emotionType = int.Parse(p[1]),
                    agentId = p[2],
                    preset = new AITalkPresetMaster.XPreset
                    {
                        name = p[3],
                        speed = float.Parse(p[4], CultureInfo.InvariantCulture),
                        pitch = float.Parse(p[5], CultureInfo.InvariantCulture),
                        intonation = float.Parse(p[6], CultureInfo.InvariantCulture),
                        emotion = new AITalkPresetMaster.XPresetEmotion
                        {
                            joy = float.Parse(p[7], CultureInfo.InvariantCulture),
                            angry = float.Parse(p[8], CultureInfo.InvariantCulture),
                            sadness = float.Parse(p[9], CultureInfo.InvariantCulture),
                        },
                    },
                };
            });
        }
    }
}
