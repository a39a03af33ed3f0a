// Stand-in for the maker's TELTATRO.Messaging.Core (not served by any registry): a workflow saga, published as JSON files to an outbox folder.
using Newtonsoft.Json;
using TELTATRO.Messaging.Core.Workflow;
using TELTATRO.Messaging.Core.Workflow.Parameters;

namespace TELTATRO.Messaging.Core.ServiceBus
{
    public interface IServiceBusPublisherFactory<T>
    {
        Task PublishAsync(T message);
    }

    // Writes each published saga as "{queueName}_{timestamp}_{guid}.json" into the outbox folder.
    public class FileSagaPublisherFactory : IServiceBusPublisherFactory<Saga>
    {
        private readonly string _outboxFolder;
        private readonly string _queueName;

        public FileSagaPublisherFactory(string outboxFolder, string queueName)
        {
            _outboxFolder = outboxFolder;
            _queueName = queueName;
        }

        public async Task PublishAsync(Saga message)
        {
            var json = JsonConvert.SerializeObject(message, Formatting.Indented,
                new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            Directory.CreateDirectory(_outboxFolder);
            var file = Path.Combine(_outboxFolder, $"{_queueName}_{DateTime.UtcNow:yyyyMMddHHmmssfff}_{Guid.NewGuid():N}.json");
            await File.WriteAllTextAsync(file, json);
        }
    }
}

namespace TELTATRO.Messaging.Core.Workflow
{
    using TELTATRO.Messaging.Core.ServiceBus;

    public class SagaTask
    {
        public string TaskType { get; set; }
        public string TemplateName { get; set; }
        public string DocumentGroup { get; set; }
        public Dictionary<string, string> TemplateParameters { get; set; }
        public EmailTaskParameters EmailParameters { get; set; }
    }

    public class Saga
    {
        public string Name { get; set; }
        public string TenantCode { get; set; }
        public List<SagaTask> Tasks { get; set; } = new();
        public int NextTaskIndex { get; set; }

        // Publishes the saga with NextTaskIndex at the task to run, then moves on to the one after.
        public async Task EnqueueNextTask(IServiceBusPublisherFactory<Saga> factory)
        {
            await factory.PublishAsync(this);
            NextTaskIndex++;
        }
    }

    public class SagaBuilder
    {
        private Saga _saga;

        public SagaBuilder CreateSaga(string name, string tenantCode)
        {
            _saga = new Saga { Name = name, TenantCode = tenantCode };
            return this;
        }

        public SagaBuilder AddBuildDocumentTask(string templateName, string documentGroup,
            Dictionary<string, string> templateParameters = null)
        {
            _saga.Tasks.Add(new SagaTask
            {
                TaskType = "BuildDocument", TemplateName = templateName, DocumentGroup = documentGroup,
                TemplateParameters = templateParameters
            });
            return this;
        }

        public SagaBuilder AddSendEmailTask(EmailTaskParameters parameters)
        {
            _saga.Tasks.Add(new SagaTask { TaskType = "SendEmail", EmailParameters = parameters });
            return this;
        }

        public Saga Build() => _saga;
    }
}

namespace TELTATRO.Messaging.Core.Workflow.Parameters
{
    public class EmailTaskParameters
    {
        public string IntendedTaskName { get; init; }
        public string ToEmail { get; init; }
        public string ToName { get; init; }
        public string Subject { get; init; }
        public string FromName { get; init; }
        public string FromEmail { get; init; }
        public string StageName { get; init; }
        public string TenantCode { get; init; }
        public string ContentTemplateLayout { get; init; }

        public static EmailTaskParameters Create(string intendedTaskName, string toEmail, string toName,
            string subject, string fromName, string fromEmail, string stageName, string tenantCode,
            string contentTemplateLayout) => new()
        {
            IntendedTaskName = intendedTaskName, ToEmail = toEmail, ToName = toName, Subject = subject,
            FromName = fromName, FromEmail = fromEmail, StageName = stageName, TenantCode = tenantCode,
            ContentTemplateLayout = contentTemplateLayout
        };
    }
}
