/*
 * Contract for a component that supplies current device identifiers and supports shutdown.
 */
using System.Collections.Generic;

public interface ILiveListProvider
{
    void Shutdown();

    IEnumerable<string> GetLiveList();
}
