namespace Game
{
    public enum JumpSuccess
    {
        perfect,
        good,
        Ok,
        under,
        over
    }
}
