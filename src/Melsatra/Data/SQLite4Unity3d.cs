// The code imports the ORM as SQLite4Unity3d; the sqlite-net-pcl package holds it in the namespace
// SQLite, which the project imports globally (src/MTD.csproj). This keeps the old name resolving.
namespace SQLite4Unity3d
{
}
