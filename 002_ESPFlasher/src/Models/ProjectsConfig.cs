/*
 * Data classes that Json.NET fills from projects.json (ProjectsConfig) and from each project's
 * ManifestUrl (Manifest). Properties default to empty strings and empty lists, so a property
 * missing from the JSON leaves an empty value instead of null.
 */
namespace ESP_Flasher.Models;
using System;
using System.Collections.Generic;

public class ProjectsConfig
{
    public List<ProjectDefinition> Projects { get; set; } = new();
}

public class ProjectDefinition
{
    public string Name { get; set; } = string.Empty;
    public string ManifestUrl { get; set; } = string.Empty;
    public List<ConfigField> ConfigFields { get; set; } = new();
}

public class ConfigField
{
    public string Key { get; set; } = string.Empty;
    public string Label { get; set; } = string.Empty;
    /// <summary>
    /// Matched case-insensitively against "checkbox" and "number"; any other value becomes a text
    /// box.
    /// </summary>
    public string Type { get; set; } = string.Empty;
    public string DefaultValue { get; set; } = string.Empty;
}

public class Manifest
{
    public string Version { get; set; } = string.Empty;
    public string Build_Date { get; set; } = string.Empty;
    public string Commit { get; set; } = string.Empty;
    public string Branch { get; set; } = string.Empty;
    public string Firmware_Url { get; set; } = string.Empty;
    public string Md5 { get; set; } = string.Empty;
    public int Firmware_Size { get; set; }
}
