/*
 * Debug component whose Start runs three logging routines. One encrypts a dev data asset with
 * FileReader and logs the result, and one decrypts a published data asset. The last prints
 * generated level-definition markup for 50 level groups. None of them change game state; their
 * output goes only to the log.
 */
using UnityEngine;
using UnityEngine.UI;

public class test : MonoBehaviour {

    // Use this for initialization
    void Start() {
        getData();
        writeData();
        writeSomething();
    }

    void writeSomething() {
        int f1 = 61;
        int f2 = 62;
        int f3 = 63;
        bool isElite = true;

        string zz = string.Empty;
        string bj = string.Empty;
        string hj = string.Empty;
        string levels = string.Empty;
        // i runs 1 to 50. The i % 3 switch cycles f through 61, 62 and 63, so i=1 gives 61, i=3
        // gives 63, and i=4 gives 61 again.
        for (int i = 1; i < 51; i++) {
            int f = f1;
            switch (i % 3) {
                case 1:
                    f = f1;
                    break;
                case 2:
                    f = f2;
                    break;
                case 0:
                    f = f3;
                    break;
            }
            levels += "<f b='f" + f + "' id='" + i + "'>\n";
            // Every fifth group (i=5, 10 and so on) gets a single entry with t=7 and type 2. The
            // rest get three entries with t=3, where the middle entry is type 3 when isElite is
            // set.
            if (i % 5 != 0) {
                for (int j = 0; j < 3; j++) {
                    int type = 1;
                    string s = zz;
                    switch (j % 3) {
                        case 0:
                            type = 1;
                            s = zz;
                            break;
                        case 1:
                            s = bj;
                            if (isElite) {
                                type = 3;
                            }
                            else
                                type = 1;
                            break;
                        case 2:
                            s = hj;
                            type = 1;
                            break;
                    }
                    levels += "<l> \n";
                    levels += "<t>3</t> \n";
                    levels += "<b>f" + f + "_" + type + s + "</b> \n";
                    levels += "<s>10000,12000,15000</s> \n";
                    levels += "</l> \n";
                }
            }
            else {
                levels += "<l> \n";
                levels += "<t>7</t> \n";
                levels += "<b>f" + f + "_" + 2 + bj + "</b> \n";
                levels += "<s>10000,12000,15000</s> \n";
                levels += "</l> \n";
            }
            levels += "</f> \n";
        }
        Debug.Log("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
        Debug.Log(levels);
        Debug.Log("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
    }

    void getData() {
        string dataPath = "initData/users/sysdata_dev";
        TextAsset data = Resources.Load<TextAsset>(dataPath);
        Debug.Log("dataPath:" + dataPath);
        // Resources.Load returns null for a missing asset, in which case nothing beyond the path
        // is logged.
        if (data != null) {
            Debug.Log("www.text:" + data.text);
            string org = data.text;
            string enData = FileReader.Encrypt(org);
            Debug.Log("enData:" + enData + "-------");
        }
    }

    void writeData() {
        string dataPath = "initData/users/sysdata_pub";
        TextAsset data = Resources.Load<TextAsset>(dataPath);
        Debug.Log("dataPath:" + dataPath);
        if (data != null) {
            Debug.Log("www.text:" + data.text);
            string enData = data.text;
            string deEnData = FileReader.Decrypt(enData);
            Debug.Log("deEnData:" + deEnData + "-------");
        }
    }
}
