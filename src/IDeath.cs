/// <summary>
/// Implemented by whatever can be killed as the player: the body and the magical form.
/// </summary>
public interface IDeath
{
    void BulletDeath();
}
