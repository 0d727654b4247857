/*
 * Holds a fixed catalogue of two machine templates, each pairing an Id and a name with a Bluetooth
 * USB adapter's vendor, product, VID and PID. It is a public mutable field, built anew for each
 * instance.
 */
using BWC.In.Car.Models;

namespace BWC.In.Car
{
    public class MachineControl
    {
        public List<MachineTemplateModel> MachineList = new List<MachineTemplateModel>()
        {
                new MachineTemplateModel(){
                    // VID and PID are written in decimal; 32903 is 0x8087 and 37 is 0x0025 in
                    // hexadecimal.
                    Id = 1, 
                    Name = "Onlogic Karbon 410", 
                    BTLEUSBModel = new BTLEUSBModel
                    {VendorName = "Intel Corp.",
                     VID = 32903, ProductName = "Wireless-AC 9260 Bluetooth Adapter",
                     PID = 37
                }}, 
                new MachineTemplateModel(){
                    Id = 2, 
                    Name = "Developer PC with BT dongle",
                    BTLEUSBModel = new BTLEUSBModel
                    {VendorName = "ASUS",
                    VID = 2821, ProductName = "Bluetooth dongle",
                    PID = 6091}}


        };

        public MachineControl()
        { }

    }
}
