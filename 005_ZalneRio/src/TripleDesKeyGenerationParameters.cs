/*
 * Carries a label for triple-DES key generation; only the constructor sets it.
 */
using BelmeTo.CMS;

namespace ZalneRio
{
    public class TripleDesKeyGenerationParameters : KeyGenerationParameters
    {
        public string Label { get; private set; }

        public TripleDesKeyGenerationParameters(string label)
        {
            Label = label;
        }
    }
}
