namespace Encore.BL.Interface
{
    /// <summary>
    /// The handler whose methods the encoding rules call.
    /// </summary>
    public interface IDeviceRxEncoderRuleHandler
    {
    }
}
