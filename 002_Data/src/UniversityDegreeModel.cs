/// <summary>
/// Records an avatar's degree: the master university id, a rank where 1 counts as top, and a state
/// that Graduate and Receive set directly. CreateReceived builds an already-received degree from a
/// master category and returns null when master data or the category is missing.
/// </summary>
public class UniversityDegreeModel
{
  public enum State
  {
    Undergraduate = 0,
    Graduated     = 1,
    Received      = 2,
  }

  public State state;

  public int mstUniversityId;
  public int universityId;
  public int rank;

  public UniversityDegreeModel()
  {
  }

  public void Graduate()
  {
    state = State.Graduated;
  }

  public void Receive()
  {
    state = State.Received;
  }

  public bool IsTop {
    get { return rank == 1; }
  }

  public static UniversityDegreeModel CreateReceived(Model.MstUniversity.Categories category, bool isTop)
  {
    if (Game.Mst == null)
      return null;

    var mstUniversity = Model.MstUniversity.FindByCategory(category);
    if (mstUniversity == null) return null;

    // A non-top degree gets rank 2, which is enough to make IsTop false; universityId keeps its
    // default of 0.
    var rank = isTop ? 1 : 2;

    return new UniversityDegreeModel {
      state = State.Received,
      mstUniversityId = mstUniversity.Id,
      rank = rank,
    };
  }
}
