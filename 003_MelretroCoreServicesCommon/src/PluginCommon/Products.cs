using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PluginCommon
{
    /// <summary>
    /// A registered product instance (one installation of a product, e.g. the core services themselves).
    /// ConnectionPassword holds the password as stored, encrypted with EncryptionHelper.QuickEncrypt; it is
    /// not sent over the wire (clients ask for ConnectionCredentials instead).
    /// </summary>
    [DataContract]
    public class Product
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string ShortName { get; set; }
        [DataMember] public string Version { get; set; }
        [DataMember] public string InstanceName { get; set; }
        [DataMember] public string Location { get; set; }
        [DataMember] public string RegisteringUser { get; set; }
        [DataMember] public DateTime RegistrationDateTime { get; set; }
        [DataMember] public string ConnectionUser { get; set; }
        public string ConnectionPassword { get; set; }
        [DataMember] public string Status { get; set; }
        [DataMember] public string RestURL { get; set; }
        [DataMember] public string WebURL { get; set; }
        [DataMember] public string JarFile { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public string DefaultPage { get; set; }
        [DataMember] public string RestFile { get; set; }
    }

    [CollectionDataContract]
    public class Products : List<Product>
    {
    }

    /// <summary>
    /// A product registration as parsed from the multipart upload. ConnectionPassword is plain text here.
    /// </summary>
    [DataContract]
    public class CreateProduct
    {
        public CreateProduct()
        {
        }

        public CreateProduct(string name, string instanceName, string shortName, string version, string registeringUser,
            DateTime registrationDateTime, string location, string connectionUser, string connectionPassword, string status,
            string restUrl, string webUrl, string jarFile, string description, string defaultPage, string restFile)
        {
            Name = name;
            InstanceName = instanceName;
            ShortName = shortName;
            Version = version;
            RegisteringUser = registeringUser;
            RegistrationDateTime = registrationDateTime;
            Location = location;
            ConnectionUser = connectionUser;
            ConnectionPassword = connectionPassword;
            Status = status;
            RestURL = restUrl;
            WebURL = webUrl;
            JarFile = jarFile;
            Description = description;
            DefaultPage = defaultPage;
            RestFile = restFile;
        }

        [DataMember] public string Name { get; set; }
        [DataMember] public string InstanceName { get; set; }
        [DataMember] public string ShortName { get; set; }
        [DataMember] public string Version { get; set; }
        [DataMember] public string RegisteringUser { get; set; }
        [DataMember] public DateTime RegistrationDateTime { get; set; }
        [DataMember] public string Location { get; set; }
        [DataMember] public string ConnectionUser { get; set; }
        [DataMember] public string ConnectionPassword { get; set; }
        [DataMember] public string Status { get; set; }
        [DataMember] public string RestURL { get; set; }
        [DataMember] public string WebURL { get; set; }
        [DataMember] public string JarFile { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public string DefaultPage { get; set; }
        [DataMember] public string RestFile { get; set; }
    }

    /// <summary>
    /// A new build of an already registered product, from the multipart upgrade upload.
    /// </summary>
    [DataContract]
    public class UpgradeProduct
    {
        public UpgradeProduct()
        {
        }

        public UpgradeProduct(string name, string shortName, string version, string jarFile, string description, string defaultPage, string restFile)
        {
            Name = name;
            ShortName = shortName;
            Version = version;
            JarFile = jarFile;
            Description = description;
            DefaultPage = defaultPage;
            RestFile = restFile;
        }

        [DataMember] public string Name { get; set; }
        [DataMember] public string ShortName { get; set; }
        [DataMember] public string Version { get; set; }
        [DataMember] public string JarFile { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public string DefaultPage { get; set; }
        [DataMember] public string RestFile { get; set; }
    }

    /// <summary>
    /// The changeable settings of a product instance (PUT /Products/{id}). A null member keeps the stored value;
    /// ConnectionPassword is plain text here.
    /// </summary>
    [DataContract]
    public class UpdateProduct
    {
        [DataMember] public string InstanceName { get; set; }
        [DataMember] public string Location { get; set; }
        [DataMember] public string ConnectionUser { get; set; }
        [DataMember] public string ConnectionPassword { get; set; }
    }

    /// <summary>
    /// The account a product instance connects with; Password is plain text.
    /// </summary>
    [DataContract]
    public class ConnectionCredentials
    {
        [DataMember] public string UserName { get; set; }
        [DataMember] public string Password { get; set; }
    }
}
