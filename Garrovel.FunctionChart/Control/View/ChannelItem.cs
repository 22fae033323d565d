namespace Garrovel.FunctionChart.Control.View
{
    /// <summary>
    /// An input of a channel selector: the combo box shows DisplayText, the input button ButtonLabel.
    /// </summary>
    public class ChannelItem
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ButtonLabel { get; set; }
        public string DisplayText => $"{Id} [{Name}]";
    }
}
