/// <summary>
/// Ticket count: the current amount alongside its limit.
/// </summary>
public struct TicketAmount
{
    public int current;
    public int limit;
}
