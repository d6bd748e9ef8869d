/*
 * Permission classes numbered 0 to 21. Each member pairs a GlobalizedName label with a
 * ScriptString keyword, and the keyword is not always the member name. The explicit numbers keep a
 * stored integer tied to the same class even if members are reordered.
 */
using System;
using Quest.Toad.GlobalizedProperties;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    public enum EnumPermissionClass
    {
        /// <summary>
        /// The empty ScriptString means None contributes no keyword text.
        /// </summary>
        [ScriptString("")]
        [GlobalizedName("None")]
        None=0,
        [ScriptString("DATABASE")]
        [GlobalizedName("Database")]
        Database=1,
        /// <summary>
        /// Objects and columns share one class, whose keyword is OBJECT.
        /// </summary>
        [ScriptString("OBJECT")]
        [GlobalizedName("Object or Column")]
        ObjectOrColumn=2,
        [ScriptString("SCHEMA")]
        [GlobalizedName("Schema")]
        Schema=3,
        /// <summary>
        /// Two-word keywords keep their inner space, as in APPLICATION ROLE.
        /// </summary>
        [ScriptString("APPLICATION ROLE")]
        [GlobalizedName("Application Role")]
        ApplicationRole=4,
        [ScriptString("ROLE")]
        [GlobalizedName("Role")]
        Role=5,
        [ScriptString("USER")]
        [GlobalizedName("User")]
        User=6,
        [ScriptString("ASSEMBLY")]
        [GlobalizedName("Assembly")]
        Assembly=7,
        [ScriptString("TYPE")]
        [GlobalizedName("Type")]
        Type=8,
        [ScriptString("XML SCHEMA COLLECTION")]
        [GlobalizedName("XML Schema Collection")]
        XmlSchemaCollection=9,
        [ScriptString("MESSAGE TYPE")]
        [GlobalizedName("Message Type")]
        MessageType=10,
        /// <summary>
        /// Scripts as CONTRACT, though the member and label read ServiceContract.
        /// </summary>
        [ScriptString("CONTRACT")]
        [GlobalizedName("ServiceContract")]
        ServiceContract=11,
        [ScriptString("SERVICE")]
        [GlobalizedName("Service")]
        Service=12,
        [ScriptString("REMOTE SERVICE BINDING")]
        [GlobalizedName("Remote Service Binding")]
        RemoteServiceBinding=13,
        [ScriptString("ROUTE")]
        [GlobalizedName("Route")]
        Route=14,
        [ScriptString("FULLTEXT CATALOG")]
        [GlobalizedName("Full-Text Catalog")]
        FullTextCatalog=15,
        [ScriptString("SYMMETRIC KEY")]
        [GlobalizedName("Symmetric Key")]
        SymmetricKey=16,
        [ScriptString("CERTIFICATE")]
        [GlobalizedName("Certificate")]
        Certificate=17,
        [ScriptString("ASYMMETRIC KEY")]
        [GlobalizedName("Asymmetric Key")]
        AsymmetricKey=18,
        [ScriptString("SERVER")]
        [GlobalizedName("Server")]
        Server=19,
        /// <summary>
        /// Scripts as LOGIN, while the label reads Server-principal.
        /// </summary>
        [ScriptString("LOGIN")]
        [GlobalizedName("Server-principal")]
        ServerPrincipal=20,
        [ScriptString("ENDPOINT")]
        [GlobalizedName("Endpoint")]
        Endpoint=21
    }

}
