public interface ITimer
{
}
