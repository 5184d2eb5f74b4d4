/// <summary>
/// Poker actions chosen ahead of a turn: none, fold, check-fold, check, call any.
/// </summary>
public enum DeferredAction {
    None,
    Fold,
    CheckFold,
    Check,
    CallAny
};
