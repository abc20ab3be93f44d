/// <summary>
/// A level object that workers clear or build; the base of the game's obstacle kinds.
/// </summary>
public class Obstacle : ObjectBase
{
}
