namespace Quest.Toad.SqlServer
{
    /// <summary>
    /// Indexes of the plug-in's object images in the global image list, for the nodes that
    /// name them here rather than by number. USER is the image of UserTrl; the other entries sit
    /// next to the Service Broker images (833 to 837).
    /// </summary>
    public enum SqlServerImageListIndex
    {
        USER = 114,
        CERTIFICATE = 832,
        EVENT_NOTIFICATION = 838
    }
}
