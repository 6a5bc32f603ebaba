using System; using System.Data; using Xunit; using DRARARO_Utils; using NorroTix;
public class Smoke {
  [Fact] public void Run() {
    DBEngine.connectionString = Environment.GetEnvironmentVariable("NORROTIX_CONNECTION");
    var s = new Soils(); DBHelper.FillSoilClassifiers(s);
    Console.WriteLine(DBHelper.GetSoilClassifiersXML().OuterXml);
    Console.WriteLine(DBHelper.GetSoilGroupTypes().Rows.Count);
    Console.WriteLine(DBHelper.SaveSoilGroupType("", "x"));
    Console.WriteLine(DBEngine.ExecCommand(CommandType.Text, "uspDeleteFactorTypeVals4SoilGroup @SG_ID,@FT_ID", new[]{"SG_ID","FT_ID"}, new object[]{1,1}));
  }
}
