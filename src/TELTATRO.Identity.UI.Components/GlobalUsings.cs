global using Microsoft.AspNetCore.Components;
global using Microsoft.AspNetCore.Components.Authorization;
global using Microsoft.AspNetCore.Components.Forms;
global using Microsoft.AspNetCore.Components.Routing;
global using Microsoft.AspNetCore.Components.Web;
global using Syncfusion.Blazor.Popups;
global using Syncfusion.Blazor.SplitButtons;

global using TELTATRO.Identity.UI.Components.EndUser;

