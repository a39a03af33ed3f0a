/*
 * Sends a sign-up confirmation email by building a two-task workflow saga and enqueuing it through
 * the injected publisher factory, which is the only state the class keeps. Send copies the user's
 * fields into template parameters. It adds a task that builds a document from the
 * ConfirmationEmail template in the CGP group, then a task that emails the user from the given
 * sender, and finally enqueues the saga's next task.
 */
using TELTATRO.Identity.DataAccess.Model;
using TELTATRO.Messaging.Core.ServiceBus;
using TELTATRO.Messaging.Core.Workflow;
using TELTATRO.Messaging.Core.Workflow.Parameters;

namespace TELTATRO.Identity.UI.Core.Commands
{
    public class DefaultConfirmationEmailSender: IConfirmationEmailSender
    {
        private const string _documentTemplateName = "ConfirmationEmail";
        private const string _documentGroup = "CGP";
        private readonly IServiceBusPublisherFactory<Saga> _workflowMessagePublisherFactory;

        public DefaultConfirmationEmailSender(IServiceBusPublisherFactory<Saga> workflowMessagePublisherFactory)
        {
            _workflowMessagePublisherFactory = workflowMessagePublisherFactory;
        }

        public async Task Send(SignUpModel newUser, string userID, string fromName, string fromAddress)
        {
            // These key names are passed to the build task as its templateParameters; a null user
            // field is stored as a null value, which Dictionary allows.
            var templateParameters = new Dictionary<string, string>
            {
                {"UserID", userID},
                {"Name", newUser.Name},
                {"FirstName", newUser.FirstName},
                {"LastName", newUser.LastName},
                {"Email", newUser.Email},
                {"TenantCode", newUser.TenantCode}
            };
        
            // Task order matters here: the build step is added before the send step, and the send
            // step's contentTemplateLayout names the same template.
            var saga = 
                new SagaBuilder()
                    .CreateSaga("", newUser.TenantCode)
                    //#1: Build email contents
                    .AddBuildDocumentTask(_documentTemplateName, _documentGroup,
                        templateParameters:templateParameters)
                    //#2: Send email
                    .AddSendEmailTask(EmailTaskParameters.Create(intendedTaskName: "SendEmail",
                        toEmail: newUser.Email, toName: newUser.Name,
                        subject: "Email confirmation", fromName: fromName,
                        fromEmail: fromAddress, stageName: "Confirmation", 
                        tenantCode:newUser.TenantCode, 
                        contentTemplateLayout: _documentTemplateName))
                    .Build();
            await saga.EnqueueNextTask(_workflowMessagePublisherFactory);
        }
    }
}
