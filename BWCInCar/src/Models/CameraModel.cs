/*
 * Camera record with identity fields, a network address, a RecordVideo switch and a
 * RecordingGroups list that starts empty rather than null.
 */
using System.Collections.Generic;

namespace BWC.In.Car.Models
{
    public class CameraModel
    {
        public string CameraId { get; set; }
        public string CameraName { get; set; }
        public string MacAddress { get; set; }
        public string Model { get; set; }
        public string Address { get; set; }
        public bool RecordVideo { get; set; }
        public List<string> RecordingGroups { get; set; } = new List<string>();
    }
}
