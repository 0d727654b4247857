namespace BWC.In.Car.Bluetooth
{
    public interface IBluetoothService : IDisposable
    {
        event EventHandler<EventArgs> BeaconStateChanged;

        Task SendBeaconAsync(CancellationToken ct);

        /// <summary>
        /// Returns the result if the beacon is currently sending or not.
        /// </summary>
        public bool IsBluetoothBeaconSending();

        /// <summary>
        /// Returns if the current device have a systemUUID assigned that is not empty.
        /// </summary>
        public bool IsSystemUuidValid();
    }
}
