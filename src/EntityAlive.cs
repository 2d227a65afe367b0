public class EntityAlive : Entity
{
}
