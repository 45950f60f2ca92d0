namespace Main.DataSource
{
    /// <summary>
    /// Reads voice presets; each row needs ten columns.
    /// </summary>
    public class AITalkPresetMasterStore
    {
        public AITalkPresetMasterStore()
        {
        }

        public AITalkPresetMaster[] Load()
        {
            var loader = new fentedor.DataSource.CSVLoader();
            return loader.Execute<AITalkPresetMaster>("Data/Master/AITalkPresetMaster", p =>
            {
                return new AITalkPresetMaster
                {
                    id = int.Parse(p[0]),
                    emotionType = int.Parse(p[1]),
                    agentId = p[2],
                    preset = new AITalkPresetMaster.XPreset
                    {
                        name = p[3],
                        speed = float.Parse(p[4]),
                        pitch = float.Parse(p[5]),
                        intonation = float.Parse(p[6]),
                        emotion = new AITalkPresetMaster.XPresetEmotion
                        {
                            joy = float.Parse(p[7]),
                            angry = float.Parse(p[8]),
                            sadness = float.Parse(p[9]),
                        },
                    },
                };
            });
        }
    }
}
