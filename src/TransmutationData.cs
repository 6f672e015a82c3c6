// An artifact stat's level and progress (0..1 of its level range) now and after a transmutation
public struct TransmutationData
{
    public int CurLevel;
    public int NextLevel;
    public float Current;
    public float Next;
}
