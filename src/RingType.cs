/// <summary>
/// The special ring selected for the next tap on the board; None places a plain ring.
/// </summary>
public enum RingType
{
    None,
    Destroyer,
    ExtraRing,
    Manipulator,
    Trap
}
