namespace Model {
    /// <summary>
    /// A model that carries the server's id, so lists of it can be searched by id.
    /// </summary>
    public interface IIdentifiedModel
    {
        int Id { get; }
    }
}
