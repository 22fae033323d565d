namespace Garrovel.MotorParam.ViewModels
{
    /// <summary>
    /// The request the program writes to the MotorEncoderStatus function variable.
    /// </summary>
    public enum MotorEncoderStatus
    {
        Read = 1,
        Write = 2,
    }

    /// <summary>
    /// What the drive writes back to MotorEncoderStatus once the encoder has done the request.
    /// </summary>
    public static class EncoderRwStatus
    {
        public const double Success = 3;
    }
}
