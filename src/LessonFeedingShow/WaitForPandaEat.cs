/*
 * Yield instruction that completes on the first OnEat event from the given panda and exposes the
 * food that was eaten.
 */
using Dramevio.PreSchool;

public class WaitForPandaEat : BaseInstruction
{
    private PandaController _pandaController;

    public PickedFood EatedFood { get; private set; }

    /// <summary>
    /// Subscribes at once, so an eat that happens before the instruction is first yielded still
    /// completes it.
    /// </summary>
    public WaitForPandaEat(PandaController panda)
    {
        _pandaController = panda;
        _pandaController.OnEat += Done;
    }

    public override bool MoveNext()
    {
        return !IsDone;
    }

    public override void Reset()
    {
        IsDone = true;
    }

    /// <summary>
    /// Unsubscribes before storing the food, so only the first eat is recorded.
    /// </summary>
    private void Done(PickedFood food)
    {
        Unsubscribe();

        EatedFood = food;
        IsDone = true;
    }

    private void Unsubscribe()
    {
        _pandaController.OnEat -= Done;
    }
}
