/*
 * Holds a machine id, a system UUID and the isBadTimeFlagOn flag.
 */
namespace BWC.In.Car.Models
{
    public class AppSettingModel
    {
        public int machineId { get; set; }
        public string systemUUID { get; set; }
        public bool isBadTimeFlagOn { get; set; }
    }
}
