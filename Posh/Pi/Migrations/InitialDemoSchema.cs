using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Posh.Pi.Migrations;

/// <summary>
/// DemoDb's own table, the stored dealers; the shared tables come from PoshDbContext's migrations.
/// </summary>
[DbContext(typeof(DemoDb))]
[Migration("20261214000001_InitialDemoSchema")]
public class InitialDemoSchema : Migration
{
	protected override void Up(MigrationBuilder migrationBuilder)
	{
		migrationBuilder.Sql(@"
			CREATE TABLE SalesDealer (
			    DealerName TEXT NOT NULL CONSTRAINT PK_SalesDealer PRIMARY KEY,
			    DealerID INTEGER NOT NULL,
			    LanromexCode TEXT NULL,
			    LincolnCode TEXT NULL
			);
			");
	}
}
