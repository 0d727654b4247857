/*
 * Numbers the GPIO pins from zero, so Pin1 is 0 and Pin20 is 19, with negative values for no pin
 * and for the API.
 */
using BWC.In.Car.Action;
using Microsoft.Extensions.Logging;
using BWC.In.Car.Common;
using BWC.In.Car.Models;

namespace BWC.In.Car.GPIO
{
    public enum PinMap
    {
        /// <summary>
        /// Both negative members lie below every physical pin value.
        /// </summary>
        API = -2,
        NoPin = -1,
        Pin1 = 0,
        Pin2 = 1,
        Pin3 = 2,
        Pin4 = 3,
        Pin5 = 4,
        Pin6 = 5,
        Pin7 = 6,
        Pin8 = 7,
        Pin9 = 8,
        Pin10 = 9,
        Pin11 = 10,
        Pin12 = 11,
        Pin13 = 12,
        Pin14 = 13,
        Pin15 = 14,
        Pin16 = 15,
        Pin17 = 16,
        Pin18 = 17,
        Pin19 = 18,
        Pin20 = 19
    }
}
