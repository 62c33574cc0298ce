/*
 * Timer callbacks: one for completion, one receiving a float on each update.
 */
namespace FenraTo.Times
{
    public delegate void CompleteEvent();

    public delegate void UpdateEvent(float t);
}
