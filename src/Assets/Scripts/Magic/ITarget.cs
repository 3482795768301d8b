/*
 * Contract for picking Card targets: start choosing, validate, and choose asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

public interface ITarget {
    List<Card> target { get; set; }
    void StartChoosingTarget();

    Task ChooseTarget(Card card);
    bool IsTargetValid(Card card);
}
