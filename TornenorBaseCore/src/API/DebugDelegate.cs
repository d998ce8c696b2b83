/*
 * Declares a callback that receives a single message string and returns nothing.
 */
namespace Tornenor.Base.API
{
    public delegate void DebugDelegate(string msg);
}
