namespace ZalneRio
{
    /// <summary>
    /// Key generation parameters that carry only a label.
    /// </summary>
    public class AesKeyGenerationParameters : KeyGenerationParameters
    {
        /// <summary>
        /// The label is fixed once built.
        /// </summary>
        public string Label { get; private set; }

        public AesKeyGenerationParameters(string label)
        {
            Label = label;
        }
    }
}
