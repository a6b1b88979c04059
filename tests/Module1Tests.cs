/*
 * Runs Module1.Main end to end on a card file named by SCAPI_CARD and captures what it prints. A
 * good card must replace giout.txt exactly. Each failing card must leave the seeded "older" copy
 * unchanged.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace GI
{
    public class Module1Tests
    {
        // Runs Main in a fresh working folder that holds an older giout.txt, on the given card file.
        private static string Run(string sCard)
        {
            string sFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(sFolder);
            File.WriteAllText(Path.Combine(sFolder, "card.txt"), sCard);
            File.WriteAllText(Path.Combine(sFolder, "giout.txt"), "older");
            Environment.SetEnvironmentVariable("SCAPI_CARD", Path.Combine(sFolder, "card.txt"));
            // The working folder and console writer are process-wide. The giout.txt reads after
            // Run depend on the folder still being sFolder.
            Directory.SetCurrentDirectory(sFolder);
            var colOut = new StringWriter();
            Console.SetOut(colOut);
            Module1.Main();
            return colOut.ToString();
        }

        [Fact]
        public void SavesCardIdAndData()
        {
            string sOut = Run("reader=Test Reader 7\napplet A000000054480001=WXYZ12\napplet A000000084060002=\ncid=FEDCBA9876543210\n");
            string sNL = Environment.NewLine;
            // The reader name and cid are printed with no separator. Only "WXYZ", the first four
            // characters of "WXYZ12", is expected. The file gets no trailing newline.
            Assert.Equal("Test Reader 7FEDCBA9876543210" + sNL + "WXYZ" + sNL, sOut);
            Assert.Equal(Encoding.UTF8.GetBytes("FEDCBA9876543210" + sNL + "WXYZ"), File.ReadAllBytes("giout.txt"));
        }

        [Theory]
        [InlineData("applet A000000054480001=0003\ncid=1\n", "")]
        [InlineData("reader=R\ncid=1\n", "R\n[-3] -99\n")]
        [InlineData("reader=R\napplet A000000084060002=\ncid=1\n", "R")]
        [InlineData("reader=R\napplet A000000054480001=0003\ncid=1\n", "R")]
        [InlineData("reader=R\napplet A000000054480001=00\napplet A000000084060002=\ncid=1\n", "R")]
        public void FailureSavesNothing(string sCard, string sExpected)
        {
            // InlineData uses \n, so it is converted to Environment.NewLine to match the console
            // output.
            Assert.Equal(sExpected.Replace("\n", Environment.NewLine), Run(sCard));
            Assert.Equal("older", File.ReadAllText("giout.txt"));
        }
    }
}
