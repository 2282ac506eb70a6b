/*
 * Collects text as lines: print adds to a pending fragment and println closes it as one line, so
 * print("a"), print("b"), println("c") stores "abc"; lines returns a copy as a string array.
 */
using System.Collections;


    public class CVParamsWriter
    {
        internal int lineNum = 0;
        internal ArrayList lineList = new ArrayList();
        internal string paramsName = "none";
        internal string data = string.Empty;

        public CVParamsWriter(string s)
        {
            paramsName = s;
        }

        public void println(string s)
        {
            s = data + s;
            // lineNum always equals the list count here, so Insert appends at the end.
            lineList.Insert(lineNum, s);
            lineNum++;
            data = string.Empty;
        }

        public void print(string s)
        {
            data = data + s;
        }

        public string[] lines()
        {
            var retLines = new string[lineList.Count];
            for (var i = 0; i < lineList.Count; i++) retLines[i] = (string)lineList[i];
            return retLines;
        }
    }
