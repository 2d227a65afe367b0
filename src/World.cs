// The running game's world.
public class World
{
}
