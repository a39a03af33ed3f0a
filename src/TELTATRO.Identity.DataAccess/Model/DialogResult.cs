/*
 * Defines dialog outcomes; Cancelled is zero, so an unset value means Cancelled.
 */
namespace TELTATRO.Identity.DataAccess.Model;

public enum DialogResult { Cancelled = 0, Success = 1, Failure = 2, Confirmed = 3 }
