namespace BelmeTo.CMS
{
    /// <summary>
    /// SET OF SignerInfo.
    /// </summary>
    public class SignerInfos : AsnSetOf<SignerInfo>
    {
        public SignerInfos()
            : base()
        { }
    }
}
