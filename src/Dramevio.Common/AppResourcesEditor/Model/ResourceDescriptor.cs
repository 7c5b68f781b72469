/*
 * Serializable record of one downloadable resource: its unique key, its content path, its
 * ResourceType and a subversion. Clone builds a new instance through the private parameterless
 * constructor and copies all four fields into it.
 */
using System;

[Serializable]
public class ResourceDescriptor
{
    public string key;      //resource unique key
    public string path;
    public ResourceType type;
    public int subversion; //for versioning

    /// <summary>
    /// The subversion defaults to 0, and ResourcesManifestManager.RegisterResource relies on that
    /// default.
    /// </summary>
    public ResourceDescriptor(string key, string path, ResourceType type, int subversion = 0)
    {
        this.key = key;
        this.type = type;
        this.path = path;
        this.subversion = subversion;
    }

    private ResourceDescriptor() { }

    public ResourceDescriptor Clone()
    {
        ResourceDescriptor descriptor = new ResourceDescriptor();
        descriptor.key = key;
        descriptor.path = path;
        descriptor.type = type;
        descriptor.subversion = subversion;
        return descriptor;
    }
}
