/*
 * Collects the seat numbers from each PLACE's VALUE into an array at parse time; Clone shares that
 * array, and Invoke raises EventSink.InvokeCardsReady.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

// Pocket cards were dealt to the seats in PLACES/PLACE (R/P/C/M CODE 6).
public class CardsReadyEventArgs : PokerEventArgs {
    public CardsReadyEventArgs(XContainer _Node) : base(_Node) {
        // ToArray reads every PLACE at once, so PLACES with values 2 and 5 give the fixed array
        // {2, 5}.
        Places = _Node.SelectSingleElement(COMMON).SelectElements("PLACES/PLACE").Select(_Place => _Place.GetIntAttr("VALUE")).ToArray();
    }

    public CardsReadyEventArgs(CardsReadyEventArgs _Original) : base(_Original) {
        Places = _Original.Places;
    }

    public IEnumerable<int> Places { get; private set; }

    public override GameEventArgs Clone() {
        return new CardsReadyEventArgs(this);
    }

    public override void Invoke() {
        EventSink.InvokeCardsReady(this);
    }
}
