/*
 * Declares a captcha token check whose Task carries no result value.
 */
using System.Threading.Tasks;

namespace TELTATRO.Identity.UI.Core.Validators;

public interface ICaptchaValidator
{
    Task Check(string token);
}
