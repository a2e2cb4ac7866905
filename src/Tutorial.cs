/// <summary>
/// Holds a tutorial's id, description and finished flag, all set once through the constructor.
/// </summary>
public class Tutorial
{
   
    #region GETTERS AND SETTERS

    public int Id { get; private set; }
    public string Description { get; private set; }
    public bool Finished { get; private set; }

    #endregion


    public Tutorial(int id, string description, bool finished)
    {
        Id = id;
        Description = description; 
        Finished = finished;
    }

    /// <summary>
    /// Formats all three values, for example [Tutorial: Id=1, Description=Intro, Finished=False].
    /// </summary>
    public override string ToString()
    {
        return string.Format("[Tutorial: Id={0}, Description={1}, Finished={2}]", Id, Description, Finished);
    }
}
