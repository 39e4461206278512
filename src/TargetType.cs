/// <summary>
/// What an ability hits. Self and Invoker are the creature using it.
/// </summary>
public enum TargetType
{
    Self,
    Target,
    All,
    Invoker = Self
}
