/// <summary>
/// Type of IRDSWheel.wheelExtension, which nothing reads; holds nothing.
/// </summary>
public class IRDSWheelExtension
{
}
