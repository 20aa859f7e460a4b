/*
 * Contract for managing shop job orders (AuftragsDataShop) on the remote service: listing open
 * orders, loading, inserting and updating one order, and flagging its processing steps. Methods
 * taking id address a stored record, while those taking mand and aufnr address an order by that
 * pair of numbers. The Set...Done group marks single steps finished, and the Re... group asks the
 * server to redo a step.
 */
using Api.Core.Models;

namespace Trauringservice.Client.Services.JobOrder;

public interface IJobOrderService
{
    Task<List<AuftragsDataShop>> LoadOpenJobsAsync(CancellationToken cancellationToken = default);
    Task<AuftragsDataShop?> LoadJobAsync(int mand, int aufnr, CancellationToken cancellationToken = default);
    /// <summary>
    /// Returns the integer the server sends back for the inserted order.
    /// </summary>
    Task<int> InsertJobAsync(AuftragsDataShop auftrag, CancellationToken cancellationToken = default);
    Task UpdateJobAsync(AuftragsDataShop auftrag, CancellationToken cancellationToken = default);
    Task MarkJobAsDoneAsync(int id, CancellationToken cancellationToken = default);
    Task UpdateErrorAsync(int id, CancellationToken cancellationToken = default);

    /// <summary>
    /// Each Set...Done call flags one step; JobOrderService maps these to
    /// joborder/status/{step}/{id}.
    /// </summary>
    Task SetBaufDoneAsync(int id, CancellationToken cancellationToken = default);
    Task SetBackupDoneAsync(int id, CancellationToken cancellationToken = default);
    Task SetCreateGravurDoneAsync(int id, CancellationToken cancellationToken = default);
    Task SetCreateCreafxDoneAsync(int id, CancellationToken cancellationToken = default);
    Task SetCreateArchivDoneAsync(int id, CancellationToken cancellationToken = default);
    Task SetCheckKreditlimitDoneAsync(int id, CancellationToken cancellationToken = default);
    Task SetCreateZertiDoneAsync(int id, CancellationToken cancellationToken = default);
    Task SetSendEmailDoneAsync(int id, CancellationToken cancellationToken = default);

    /// <summary>
    /// These calls key the order by mand and aufnr rather than by id.
    /// </summary>
    Task ReprintBaufAsync(int mand, int aufnr, CancellationToken cancellationToken = default);
    Task ReCreateZertiAsync(int mand, int aufnr, CancellationToken cancellationToken = default);
    Task ReCreateGravurAsync(int mand, int aufnr, CancellationToken cancellationToken = default);
    Task ReCreateFakturaAsync(int mand, int aufnr, CancellationToken cancellationToken = default);
    Task ReCreateArchivAsync(int mand, int aufnr, CancellationToken cancellationToken = default);
    Task ReSendEmailAsync(int mand, int aufnr, CancellationToken cancellationToken = default);
}
