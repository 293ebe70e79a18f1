using System;
using System.Xml;

namespace BelteTix.NIR.Core.Entities;

/// <summary>
/// One controller backup: who made it, where, and the general and product settings documents.
/// </summary>
public class ControllerBackupLog
{
    public virtual int Id { get; set; }
    public virtual DateTime TimestampUtc { get; set; }
    public virtual string? Username { get; set; }
    public virtual string? Description { get; set; }
    public virtual string? ComputerName { get; set; }
    public virtual string? AppVersion { get; set; }
    public virtual string? ControllerVersion { get; set; }
    public virtual XmlDocument? GeneralSettings { get; set; }
    public virtual XmlDocument? ProductSettings { get; set; }
}
