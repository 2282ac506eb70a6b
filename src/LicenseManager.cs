/*
 * Logs a user in against a server, turns the product list it returns into product objects, and
 * then maps those licenses onto the state of game items at regular intervals. The server URL is
 * not fixed: each request first downloads a text file from ctx.webAddress whose trimmed content is
 * the endpoint, then posts a form to it. A successful login fills prod, saves the credentials in
 * PlayerPrefs so the one-argument login can reuse them, and sets ctx.membersLogin. licenseTest is
 * called repeatedly with elapsed time and runs license over two item arrays on each interval, and
 * license asks checkLicense to match every item against prod. product.init validates each parsed
 * product and classifies it as a package, which loads an id list from the web, or as a group
 * matched by item type.
 */
using System.Collections;
using System;
using System.Text;
using UnityEngine;
public class LicenseManager {

	/// <summary>
	/// License verdicts are compared as floats with ==. NOACTION means no product covers the item,
	/// so license() leaves that item's state unchanged.
	/// </summary>
	public float LIC_ENABLED=1;
	public float LIC_DISABLED=0;
	public float LIC_NOACTION=-1;
	/// <summary>
	/// checkInt1 is the countdown toward the next check. Because it starts at 0, the first
	/// licenseTest call checks at once.
	/// </summary>
	private float checkInt=10;		// check every 10 seconds
	private float checkInt1=0;
	private string webAddr=string.Empty;
    private int prodNum=0;
    /// <summary>
    /// prod is filled only by a successful server login. While prodNum is 0, checkLicense returns
    /// NOACTION for every item.
    /// </summary>
    private product[] prod;
    private Context ctx;
	/// <summary>
	/// Codes used by login: 0 means success or test login, 1 means bad input or rejected
	/// credentials, and 2 means an offline or server failure.
	/// </summary>
	private float loginCode=0;
	private string errorMsg="Unknown error";
	private DateTime curTime;
    /// <summary>
    /// d1 splits the server response into lines, and d2 splits one product line into its fields.
    /// </summary>
    private string[] d1 = new string[] { "<>" };
    private string[] d2 = new string[] { "()" };
	private float test=0;
	// ----------
	public LicenseManager(Context c) {
        prodNum = 0;
        ctx = c;
	}
	public string getLoginMsg() {
		Debug.Log("error msg="+errorMsg);
		return errorMsg;
        }
    public void logout (string wa)
    { // logout
        Debug.Log("logout");
        ctx.membersLogin = 0;
        prodNum = 0;
        PlayerPrefs.DeleteKey("user");
        PlayerPrefs.DeleteKey("pwd");
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Returns 1 without changing errorMsg when either stored credential is missing.
    /// </summary>
    public float login (string wa)
    {   // use username and password stored in PlayerPrefs
        string usr = PlayerPrefs.GetString("user", string.Empty);
        string pwd = PlayerPrefs.GetString("pwd", string.Empty);
        if (usr == string.Empty) return 1;      // user id is not there
        if (pwd == string.Empty) return 1;      // password is not there

        return login(wa,usr,pwd);

    }
    public float login (string wa, string usr, string pwd)
	{
        // Short user ids and empty passwords are rejected before any network call.
        if (usr.Length < 4) {
			errorMsg = "User Id missing";
			return 1;
        }
		if (pwd.Length<1) {
			errorMsg = "Password is missing";
			return 1;
        }
		webAddr = wa;
		loginCode = 0;
		errorMsg = "You are logged in";
        // Any user id containing "logout" acts as a logout command and returns 10, which is not
        // stored in loginCode.
        if (usr.IndexOf("logout") >= 0)
        {
            logout(wa);
            errorMsg = "You are logged out";
            return 10;
        }
        // This hard-coded user id skips the server. The flags are reset first, then set from codes
        // found in the password, and later checks win: a password holding both "dm1" and "dm3"
        // gives demoMode 3. Credentials are not saved and membersLogin is not set.
        if (usr == "qa77310")
        { // test login
            // unique password codes
            ctx.deleteCache = false;
            ctx.testPurchase = 0;
            ctx.erasePurchases = 0;
            ctx.demoMode = 0;
            ctx.membersFlag = 0;
            ctx.standAloneRun = false;
		if (pwd.IndexOf("dct")>=0) ctx.deleteCache=true;
		if (pwd.IndexOf("dcf")>=0) ctx.deleteCache=false;
            if (pwd.IndexOf("tp0") >= 0) ctx.testPurchase = 0;
            if (pwd.IndexOf("tp1") >= 0) ctx.testPurchase = 1;
            if (pwd.IndexOf("ep0") >= 0) ctx.erasePurchases = 0;
            if (pwd.IndexOf("ep1") >= 0) ctx.erasePurchases = 1;
            if (pwd.IndexOf("dm0") >= 0) ctx.demoMode = 0;
            if (pwd.IndexOf("dm1") >= 0) ctx.demoMode = 1;
            if (pwd.IndexOf("dm2") >= 0) ctx.demoMode = 2;
            if (pwd.IndexOf("dm3") >= 0) ctx.demoMode = 3;
            if (pwd.IndexOf("mf0") >= 0) ctx.membersFlag = 0;
            if (pwd.IndexOf("mf1") >= 0) ctx.membersFlag = 1;
            if (pwd.IndexOf("sat")>=0) ctx.standAloneRun = true;
            if (pwd.IndexOf("saf")>=0) ctx.standAloneRun = false;
            return loginCode;
        }
		loginCode = 1;
		// do www to get purchase data ---------------------------
        WWWForm form = new WWWForm();
		form.AddField ("user", usr);
		form.AddField ("pwd", pwd);
		form.AddField ("cmd","purchases");
		form.AddField ("device",SystemInfo.deviceUniqueIdentifier);
		form.AddField ("apiKey","ABC");
		form.AddField ("version","2");
		form.AddField ("useTime",string.Empty+ctx.getTotalUseTime());
		form.AddField ("os",ctx.platformName);
        string searchStr = null;
		// Endpoint discovery: any download error leaves searchStr null, which produces code 2. The
		// while loop blocks until the download finishes.
		string searchAddress =  ctx.webAddress+"/absoluteSimServerEndPoint.txt";
		WWW download = new WWW( searchAddress);
		while( !download.isDone) ;
		if (download.error == null)
			searchStr = download.text.Trim();
		
		if (searchStr == null){
			loginCode = 2;
			errorMsg = "You are not online 1";
			return loginCode;
		}
        download = new WWW(searchStr,form);
		while( !download.isDone)  ;
		if(download.error != null) {
			loginCode = 2;
			errorMsg = "You are not online 2";
			return loginCode;
		}
		string lcStr = download.text;
		download.Dispose();
		// parse response -------------------
		lcStr = lcStr.Trim();
		if (lcStr==null) {
			loginCode=2;
			errorMsg="Server not available 1";
			return loginCode;
        }
        // Stripping surrounding quotes lets a quoted body parse the same as a bare one.
        lcStr=lcStr.TrimStart('"');
        lcStr=lcStr.TrimEnd('"');
        string[] lines = lcStr.Split(d1, StringSplitOptions.RemoveEmptyEntries);
		if(lines == null){
			loginCode = 2;
			errorMsg = "Server not available 2";
			return loginCode;
		}
		// A negative status, including an unparseable one, since getInt gives -1, returns 1 with
		// the server's message. A positive status returns 2. Zero continues as a success.
		int c1 = getInt(lines[0]);
		if(c1 <0) {
			loginCode=1;
			errorMsg=lines[1];
			return loginCode;
        }else if (c1 > 0) {
			loginCode=2;
		if(lines.Length>1) errorMsg=lines[1].Trim(); else errorMsg="Log in failed";
			return loginCode;
        }
		// login successful
		c1 = getInt(lines[1]);
		if( c1 > 0) {
			prodNum = c1;
			prod = new product[prodNum];
			for(int i=0; i<prodNum; i++) {
				prod[i] = new product();
				// Fields in order are id, title, desc, price, type, start and end. Missing
				// trailing fields keep the product defaults.
				lines[i+2] = lines[i+2].Trim();
				string[] fields = lines[i+2].Split(d2,StringSplitOptions.RemoveEmptyEntries);
				if (fields.Length > 0) prod[i].id = fields[0];
				if (fields.Length > 1) prod[i].title = fields[1];
				if (fields.Length > 2) prod[i].desc = fields[2];
				if (fields.Length > 3) prod[i].price = getFloat(fields[3]);
				if (fields.Length > 4) prod[i].type = getInt(fields[4]);
				if (fields.Length > 5) prod[i].startDate = getDate(fields[5]);
				if (fields.Length > 6) prod[i].endDate = getDate(fields[6]);
				// init runs after every field is set because it validates and classifies from id,
				// type and dates.
				prod[i].init(webAddr);
            }
        }
		loginCode = 0;
		errorMsg = "You are logged in";
        // Credentials are stored only after the server accepts them.
        PlayerPrefs.SetString("user", usr);
        PlayerPrefs.SetString("pwd", pwd);
        PlayerPrefs.Save();
        ctx.membersLogin = 1;
		return loginCode;
	}
    /// <summary>
    /// Posts a "guestinfo" command through the same endpoint discovery. Returns 2 if discovery
    /// fails, 3 if the post fails, and 0 otherwise; the reply body is not read.
    /// </summary>
    public float guestInfo(string wa)
    { // download list of demo content
        webAddr = wa;
        WWW download;
        WWWForm form = new WWWForm();
        form.AddField("cmd", "guestinfo");
        form.AddField("device", SystemInfo.deviceUniqueIdentifier);
        form.AddField("apiKey", "ABC");
        form.AddField("version", "2");
        form.AddField("useTime", string.Empty + ctx.getTotalUseTime());
        form.AddField("os",ctx.platformName);
        string searchStr = null;
        string searchAddress = ctx.webAddress + "/absoluteSimServerEndPoint.txt";
        download = new WWW(searchAddress);
        while (!download.isDone) ;
        if (download.error == null)
            searchStr = download.text.Trim();
        if (searchStr == null)
        {
            return 2;
        }
        download = new WWW(searchStr, form);
        while (!download.isDone) ;
        if (download.error != null)
        {
            return 3;
        }
        return 0;   // success
    }
	/// <summary>
	/// Null, empty or unparseable input gives -1, the same value as a real -1.
	/// </summary>
	private float getFloat(string s) {
		try {
			if (s==null) return -1;
			if (s.Length == 0) return -1;
			float f = float.Parse(s);
			return f;
			
		}catch(Exception) {
			return -1;
		}
	}
	private int getInt(string s) {
		try {
			if (s==null) return -1;
			if (s.Length == 0) return -1;
			int i = int.Parse(s);
			return i;
			
		}catch(Exception) {
			return -1;
		}
	}
	/// <summary>
	/// Appends " GMT" when it is absent so the parsed time is read as GMT. Any failure, including
	/// null input, gives MinValue, which product.init treats as invalid for timed products.
	/// </summary>
	private DateTime getDate(string s) {
		try {
		if (s.IndexOf("GMT")<0) s += " GMT";
		DateTime d = DateTime.Parse(s); 
		return d;
		}catch(Exception) {
		return DateTime.MinValue;
		}
	}
	/// <summary>
	/// dt is in seconds. With checkInt 10 and dt 0.5, a check runs every 20th call.
	/// </summary>
	public void licenseTest(GameItem[] it1, GameItem[] it2, float dt) {
		checkInt1 -= dt;
		if (checkInt1>0) return;
		checkInt1 = checkInt;
		// curTime is captured once per check so every item is compared against the same moment.
		curTime = DateTime.Now;
		license(it1);
		license(it2);
	}
	public void license(GameItem[] it) {
		if( it == null) return;
		float lic = 0;
		// go through store items
        for (int i=0; i<it.Length; i++) {
            lic = checkLicense(it[i]);
            // Only items with purchasedState 0 change. An enabled item becomes 1, or 5 when
            // localContent is 0.
            if (lic == LIC_DISABLED  && it[i].purchasedState == 0) it[i].state = 0;
            if (lic == LIC_ENABLED && it[i].purchasedState == 0) {
				it[i].state = 1;		// unlocked but not downloaded
				if (it[i].localContent == 0) it[i].state = 5;	// already in platform
			}
		}
	}
	// check for license ----------------------
	private float checkLicense(GameItem it) {
		if (it==null) return LIC_NOACTION;
		if (prodNum==0) return LIC_NOACTION;
		// go through products
		float valid = LIC_NOACTION;
		// Every product is scanned and the last matching product's verdict wins. The exception is
		// an in-range timed license, which breaks out with ENABLED. For example, an entitlement
		// followed by an expired timed product gives DISABLED.
		for (int j=0; j < prod.Length; j++) {
			bool scanIt = false;
			// -------- check for package
			if (prod[j].isPackage) {
				for (int k=0; k<prod[j].packNames.Length; k++) {
					if (it.productIdentifier == prod[j].packNames[k]) {
						scanIt = true;
						break;
					}
				}
			}
			else if(prod[j].isGroup) {
				if (prod[j].groupMatch(it.mType)) scanIt = true;
			}
			else if (it.productIdentifier == prod[j].id) scanIt = true;
			if (scanIt) {
				if (prod[j].type == product.TYPE_TIMED) {
					// The window requires start strictly before curTime and curTime no later than
					// end.
					if (DateTime.Compare(prod[j].startDate,curTime) < 0 
					    && DateTime.Compare(curTime,prod[j].endDate) <= 0) { // this license is ok
						valid = LIC_ENABLED;
						break;
					}
                    else valid = LIC_DISABLED;  // license not in effect
                }
                if (prod[j].type == product.ENTITLEMENT) valid = LIC_ENABLED;
				if (prod[j].type == product.TYPE_CONSUMABLE) {
					// A consumable stays enabled only while currentValue is above 0.
					if (prod[j].currentValue > 0) valid = LIC_ENABLED;
					else valid = LIC_DISABLED;
                }
            }
        }
		return valid;
	}
}
/// <summary>
/// Holds one purchased product parsed from the login response, with type codes ENTITLEMENT 1,
/// consumable 2 and timed 3.
/// </summary>
public class product {
	public static int ENTITLEMENT = 1;
	public static int TYPE_CONSUMABLE=2;
	public static int TYPE_TIMED=3;
	public string id=string.Empty;
	public string title=string.Empty;
	public string desc=string.Empty;
	public int type=ENTITLEMENT;
	public float price=0;
	public bool isValid=false;
	public float startValue=0;
	public float currentValue=0;
    public DateTime startDate=DateTime.UtcNow;
    public DateTime endDate=DateTime.UtcNow;
	public bool isPackage=false;
	public string[] packNames;
	private long sDate;
	private long eDate;
	public bool isGroup=false;
	public int groupType=-1;
	/// <summary>
	/// Keys are item mType values as strings. The values are labels only, since lookups use the
	/// keys.
	/// </summary>
	private Hashtable groupHT = new Hashtable();
	public product() {
	}
	public bool groupMatch(int i) {
        
		// The int is turned into a string to match the keys, so mType 2 becomes "2" and matches an
		// "allplanes" product.
		return groupHT.ContainsKey(string.Empty+i);
	}
	/// <summary>
	/// Group state is reset so that calling init again does not add to it. isPackage and packNames
	/// are not reset.
	/// </summary>
	public void init(string webAddress) {
		isValid = true;
		isGroup = false;
		groupType = -1;
		groupHT = new Hashtable();
		// initialize things
		if (id.Length==0 || title.Length==0 || desc.Length==0) isValid = false;
		if ( type!=TYPE_CONSUMABLE && type!=ENTITLEMENT && type != TYPE_TIMED) isValid = false;
		if ( type==TYPE_TIMED) {
			if (startDate == DateTime.MinValue) isValid = false;
			if (endDate == DateTime.MinValue) isValid = false;
			if (DateTime.Compare(startDate,endDate) >= 0) isValid = false;
		}
		string url;
		string txt;
		// An id containing "package" triggers a blocking fetch of a newline-separated id list. An
		// exception marks the product invalid.
		if (id.IndexOf("package") >= 0) {
			url = id+".txt";
			try {
				Debug.Log ("Loading "+webAddress+"/Packages/"+url);
				WWW page = new WWW(webAddress+"/Packages/"+url);
				while (!page.isDone);
				if (page.error == null && page.text != null) {
					txt = page.text;
					txt = txt.Trim();
					string[] fields = txt.Split('\n');
					if (fields != null && fields.Length > 0) {
						isPackage = true;
						packNames = new string[fields.Length];
						Debug.Log ("===>Composite product, length="+fields.Length);
						for (int k=0; k<fields.Length; k++) {
							packNames[k] = fields[k].Trim();
							Debug.Log ("    Composite product, prodId="+packNames[k]);
						}
					}
				}
				if (page.error != null) {
					Debug.Log("www error="+page.error);
				}
			}catch(Exception) {
				isValid = false;
			}
		}
		// One id can set several groups, and checkLicense tests isPackage before isGroup.
		if (id.IndexOf("allplanes") >= 0) {
			isGroup = true;
            groupHT["2"] = "plane";
		}
		if (id.IndexOf("allhelis") >= 0) {
			isGroup = true;
			groupHT["1"] = "heli";
		}
		if (id.IndexOf("allboats") >= 0) {
			isGroup = true;
			groupHT["3"] = "boat";
		}
		if (id.IndexOf("allcars") >= 0) {
			isGroup = true;
			groupType = 4;
			groupHT["4"] = "car";
		}
		if (id.IndexOf("allfields") >= 0) {
			isGroup = true;
			groupHT["0"] = "field";
		}
		// "allcontent" covers all five type keys, 0 through 4.
		if (id.IndexOf("allcontent")>=0) {
			isGroup = true;
			groupHT["0"] = "field";
			groupHT["1"] = "heli";
			groupHT["2"] = "plane";
			groupHT["3"] = "boat";
            groupHT["4"] = "car";
        }
    }
	/// <summary>
	/// Builds a one-line debug summary with both dates converted to universal time.
	/// </summary>
	public string print() {
		string s = string.Empty;
		string  sDate="none";
		string  eDate="none";
        sDate = startDate.ToUniversalTime() + " GMT";
        eDate = endDate.ToUniversalTime() + " GMT";
		s += "id=" + id + " title=" + title + " desc=" + desc +
			" price=" + price + " type=" + type + " start=" + sDate + " end=" + eDate;
		return s;
	}
}
