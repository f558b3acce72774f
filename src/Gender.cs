/// <summary>
/// UNKNOW is zero, so a default-initialised Gender reads as UNKNOW.
/// </summary>
public enum Gender {
    UNKNOW,
    MALE,
    FEMALE
}
