/*
 * Checks that projects.json, copied beside the test binaries, deserializes with Newtonsoft.Json
 * into ProjectsConfig: exactly one project, its manifest address, its config field types in order,
 * and a key on every field.
 */
using ESP_Flasher.Models;
using Newtonsoft.Json;
using Xunit;

namespace Tests;

public class ESPFlasherTests
{
    [Fact]
    public void ShippedProjectsJsonLoadsAsMainWindowReadsIt()
    {
        var json = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "projects.json"));
        var config = JsonConvert.DeserializeObject<ProjectsConfig>(json)!;

        var project = Assert.Single(config.Projects);
        Assert.Equal("http://127.0.0.1:8081/manifest.json", project.ManifestUrl);
        Assert.Equal(new[] { "checkbox", "number", "text" }, project.ConfigFields.Select(f => f.Type));
        Assert.All(project.ConfigFields, f => Assert.NotEmpty(f.Key));
    }
}
