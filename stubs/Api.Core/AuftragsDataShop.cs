// Stand-in for the service's model package Api.Core.Models, which no registry serves: only the
// members the client addresses a job by.
namespace Api.Core.Models;

/// <summary>
/// A job order: the service addresses it by its id, or by the mand and aufnr pair.
/// </summary>
public class AuftragsDataShop
{
    public int Id { get; set; }

    public int Mand { get; set; }

    public int Aufnr { get; set; }
}
