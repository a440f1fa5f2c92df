/*
 * Login outcome, with Unknown as the first (default) value.
 */
namespace IxdeNor.Services.CALVALIX
{
    public enum LoginResult
    {
        Unknown,
        Succeeded,
        Failed
    }
}
