// Stand-in for the WinRT Bluetooth LE advertising API, compiled into the component when it is not
// built on Windows: only the members NativeBeaconControl uses. Start() reports Started and prints the
// advertised manufacturer data to the console; Stop() reports Stopped.
using Windows.Storage.Streams;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.Storage.Streams
{
    public interface IBuffer
    {
        /// <summary>
        /// WinRT's IBuffer has Capacity and Length but no Bytes property; this stub puts the bytes
        /// on the interface itself so Start can print them as hex.
        /// </summary>
        byte[] Bytes { get; }
    }

    public sealed class DataWriter
    {
        private readonly List<byte> bytes = new();

        public void WriteBytes(byte[] value) => bytes.AddRange(value);

        public IBuffer DetachBuffer()
        {
            var buffer = new Buffer(bytes.ToArray());
            bytes.Clear();
            return buffer;
        }

        private sealed record Buffer(byte[] Bytes) : IBuffer;
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
}

namespace Windows.Devices.Bluetooth.Advertisement
{
    public enum BluetoothLEAdvertisementPublisherStatus
    {
        Created,
        Waiting,
        Started,
        Stopping,
        Stopped,
        Aborted
    }

    public sealed class BluetoothLEManufacturerData
    {
        public ushort CompanyId { get; set; }

        public IBuffer Data { get; set; }
    }

    public sealed class BluetoothLEAdvertisement
    {
        public IList<BluetoothLEManufacturerData> ManufacturerData { get; } = new List<BluetoothLEManufacturerData>();
    }

    public sealed class BluetoothLEAdvertisementPublisherStatusChangedEventArgs
    {
        internal BluetoothLEAdvertisementPublisherStatusChangedEventArgs(BluetoothLEAdvertisementPublisherStatus status)
        {
            Status = status;
        }

        public BluetoothLEAdvertisementPublisherStatus Status { get; }
    }

    public sealed class BluetoothLEAdvertisementPublisher
    {
        public BluetoothLEAdvertisement Advertisement { get; } = new();

        public event Windows.Foundation.TypedEventHandler<BluetoothLEAdvertisementPublisher, BluetoothLEAdvertisementPublisherStatusChangedEventArgs> StatusChanged;

        public void Start()
        {
            foreach (var data in Advertisement.ManufacturerData)
            {
                Console.WriteLine($"Bluetooth LE beacon: company 0x{data.CompanyId:X4}, data {Convert.ToHexString(data.Data.Bytes)}");
            }

            StatusChanged?.Invoke(this, new(BluetoothLEAdvertisementPublisherStatus.Started));
        }

        public void Stop() => StatusChanged?.Invoke(this, new(BluetoothLEAdvertisementPublisherStatus.Stopped));
    }
}
