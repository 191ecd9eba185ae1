/*
 * Holds one popup period as an integer start time and an integer end time.
 */
namespace TrayBox.Model {
    public class PopupPeriod {
        public int StartTime { get; set; }
        public int EndTime { get; set; }
    }
}
