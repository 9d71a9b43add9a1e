/// <summary>
/// Health bar variant that inherits all of HealthBar's behaviour unchanged.
/// </summary>
public class HealthBarOverUnit : HealthBar
{

}
