/*
 * Response status codes with fixed numeric values: OK 0, ERROR 1, FATAL 2.
 */
using Newtonsoft.Json;
using Xamarin.Forms;

namespace IxdeNor.Models
{
    public enum ResponseStatus
    {
        OK = 0,
        ERROR = 1,
        FATAL = 2
    }
}
