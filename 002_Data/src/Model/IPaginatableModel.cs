using System.Collections.Generic;

namespace Model {
    /// <summary>
    /// One page of a paged server list: its entries and where the page stands.
    /// </summary>
    public interface IPaginatableModel<T>
    {
        int TotalPages { get; }
        int CurrentPage { get; }
        int PerPage { get; }
        List<T> Entries { get; }
    }
}
