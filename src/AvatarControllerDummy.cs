// The avatar controller of a body nobody sees (on a dedicated server): it animates nothing.
public class AvatarControllerDummy : AvatarController
{
}
