/*
 * Machine template with an id, a name and one BTLEUSBModel.
 */
using BWC.In.Car.Action;
using System.Text.Json.Serialization;

namespace BWC.In.Car.Models
{
    public class MachineTemplateModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public BTLEUSBModel BTLEUSBModel { get; set; }

    }
}
