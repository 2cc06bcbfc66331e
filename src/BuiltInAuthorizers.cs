/*
 * Gives the five providers fixed integer values, Box through WordPress.
 */
namespace OAuth2Authorizer
{
    public enum BuiltInAuthorizers
    {
        Box = 0,
        DropBox = 1,
        GitHub = 2,
        StackExchange = 3,
        WordPress = 4,
    }
}
