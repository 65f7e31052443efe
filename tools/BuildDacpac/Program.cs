// Build step of CPsrvSetup: packs the reference database's T-SQL into a dacpac with the real DacFx.
// Usage: BuildDacpac <schema.sql> <out.dacpac>
using Microsoft.SqlServer.Dac;
using Microsoft.SqlServer.Dac.Model;

using var model = new TSqlModel(SqlServerVersion.Sql160, new TSqlModelOptions());
model.AddObjects(File.ReadAllText(args[0]));
DacPackageExtensions.BuildPackage(args[1], model, new PackageMetadata { Name = "CPserver", Version = "1.0.0.0" });
