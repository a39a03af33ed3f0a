/*
 * Flat user row that can carry extra named columns. AddAdditionalField stores name and value pairs
 * in a private dictionary, and AdditionalFields exposes them as a dynamic object.
 */
using System.Dynamic;

namespace TELTATRO.Identity.DataAccess.Model;

public sealed class UserRecord
{
    public string ID { get; set; }
    public string UserName { get; set; }
    public string Email { get; set; }
    public string PhoneNumber { get; set; }
    public bool IsLocked { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public ExpandoObject AdditionalFields
    {
        // Builds a new ExpandoObject on every read, so members added to the result never reach the
        // record.
        get
        {
            var expandoObject = new ExpandoObject();

            var dic = (ICollection<KeyValuePair<string, object>>)expandoObject;

            foreach (var item in this._additionalFields)
            {
                dic.Add(item);
            }

            return expandoObject;
        }
    }

    private readonly Dictionary<string, object> _additionalFields = new Dictionary<string, object>();
    
    /// <summary>
    /// Returns this for chaining; a repeated field name throws because Dictionary.Add rejects
    /// duplicate keys.
    /// </summary>
    public UserRecord AddAdditionalField(string fieldName, object value)
    {
        _additionalFields.Add(fieldName, value);
        return this;
    }
}
