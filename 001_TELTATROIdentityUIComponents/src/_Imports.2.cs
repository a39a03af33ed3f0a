global using Microsoft.AspNetCore.Components;
global using Microsoft.AspNetCore.Components.Authorization;
global using Microsoft.AspNetCore.Components.Forms;
global using Microsoft.AspNetCore.Components.Routing;
global using Microsoft.AspNetCore.Components.Web;
global using Syncfusion.Blazor.Buttons;
global using Syncfusion.Blazor.Data;
global using Syncfusion.Blazor.DropDowns;
global using Syncfusion.Blazor.Grids;
global using Syncfusion.Blazor.Inputs;
global using Syncfusion.Blazor.Popups;
global using Syncfusion.Blazor.Spinner;
global using Syncfusion.Blazor.SplitButtons;

global using TELTATRO.Data.Core.Controllers;
global using TELTATRO.Identity.Core.Documents;
global using TELTATRO.Identity.DataAccess.Providers;
global using TELTATRO.Identity.UI.Components.EndUser;

global using static TELTATRO.Common.Uri;
global using static TELTATRO.UI.Core.Models.Messages;
