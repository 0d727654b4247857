/*
 * Pairs vendor and product names with their numeric VID and PID values.
 */
namespace BWC.In.Car.Models
{
    public class BTLEUSBModel
    {
        public string VendorName { get; set; }
        public int VID { get; set; }
        public string ProductName { get; set; }
        public int PID { get; set; }
    }
}
