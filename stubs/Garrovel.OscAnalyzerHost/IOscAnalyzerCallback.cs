// Stand-in for the native oscilloscope analyzer (a renderer): the callback it queries on its host.
namespace Garrovel.OscAnalyzerHost
{
    /// <summary>
    /// What the analyzer asks of the page hosting it: directories, channel and product properties,
    /// and the data and window calls it hands back.
    /// </summary>
    public interface IOscAnalyzerCallback
    {
        void CloseHostWnd();
        string GetOscDir();
        string GetWaveDataDir();
        bool GetChannelProperty(string electronicTag, int channelId, ref double maximum, ref double minimum, ref int precision, ref bool signed, ref int bitLength, ref string unit);
        string GetChannelUnit(string electronicTag, int channelId);
        bool GetProductProperty(string electronicTag, ref string productLine, ref string productModel, ref string productSeries);
        void LoadBlackBoxData(object data);
        void ReleaseBlackBoxData();
        string[] GetOscChannelBitNameCollection(string electronicTag, int slaveId, int type);
    }
}
