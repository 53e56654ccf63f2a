/// <summary>
/// Hero mechanic that inherits all of its behaviour from HeroMechanicBase unchanged.
/// </summary>
public class EmpyHeroMechanic : HeroMechanicBase {

    public EmpyHeroMechanic() { }
}
