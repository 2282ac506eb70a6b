/*
 * Parses wind data text resources and evaluates wind curves from them. A base curve is a
 * piecewise-linear node table over 0..1, shaped by a start and end level and an amplitude. A
 * compound curve chains child curves end to end and stretches their total length to its own
 * duration. The static loaders work in layers: a script (.sc) names definition files (.df), those
 * list curve names, and each curve is loaded recursively through load, with every file read going
 * through readWindData and loadNumbers. Callers advance a curve with update, which moves the
 * distance offset added to every sample time.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using UnityEngine;

public class WindCurve {
    /// <summary>
    /// Holds BASE_CURVE or COMPOUND_CURVE and is set only through setParams; any other value makes
    /// getValue and getValue01 return 0.
    /// </summary>
    internal float typeValue = 0f;
    public const float BASE_CURVE = 0f;
    public const float COMPOUND_CURVE = 1f;
    internal float amplitudeValue = 0f;
    internal float durationValue = 1f;
    internal float startLevelValue = 0f;
    internal float endLevelValue = 0f;
    /// <summary>
    /// Node positions for the base curve, ascending over 0..1, with dat1 holding the value at each
    /// node; both arrays must be the same length. The defaults are three nodes of value zero, so a
    /// curve with no table set evaluates flat.
    /// </summary>
    internal float[] ind1 = new float[] { 0f, 0.5f, 1f };
    internal float[] dat1 = new float[3];
    /// <summary>
    /// Child curves of a compound curve, in play order; compoundDuration is the sum of their
    /// durations, and both are set together by baseCurves.
    /// </summary>
    internal WindCurve[] wb;
    internal float compoundDuration;
    internal string nameValue = "none";
    /// <summary>
    /// Zero means sample times wrap modulo duration; any other value clamps them to startLevel
    /// before 0 and to endLevel after duration.
    /// </summary>
    internal float noRepeatValue = 0f;
    /// <summary>
    /// Time offset added to every sample in getValue; update advances it by dt * speed.
    /// </summary>
    internal float distanceValue = 0f;
    internal float speedValue = 0f;

    public static string windPath = "wind";
    public virtual float speed {
        get { return speedValue; }
        set { speedValue = value; }
    }

    public virtual float noRepeat {
        get { return noRepeatValue; }
        set { noRepeatValue = value; }
    }

    public virtual float distance {
        get { return distanceValue; }
        set { distanceValue = value; }
    }

    /// <summary>
    /// Advances the sampling offset; for example, speed 2 and dt 0.5 add 1 to distance. Children of
    /// a compound are loaded with speed 0, and only curves held directly by a WindDef are advanced,
    /// so children keep their loaded distance.
    /// </summary>
    public virtual void update(float dt) {
        distance += dt * speed;
    }

    public virtual void reset() {
        distance = 0f;
    }

    public virtual string name {
        get { return nameValue; }
        set { nameValue = value; }
    }

    /// <summary>
    /// Assigning stores the children and recomputes compoundDuration as their sum; for example,
    /// durations 2 and 3 give 5. A null value is ignored and keeps the previous children. It must
    /// be assigned before setParams when duration -1 is used, because setParams copies
    /// compoundDuration at that moment.
    /// </summary>
    public virtual WindCurve[] baseCurves {
        set {
            if (value == null)
                return;
            wb = value;
            compoundDuration = 0.0f;
            for (int f = 0; f < value.Length; f++)
                compoundDuration += value[f].duration;
        }
    }

    /// <summary>
    /// A null argument leaves the existing array in place, so one array can be replaced alone; the
    /// caller keeps ind and dat the same length.
    /// </summary>
    public virtual void setCurve(float[] ind, float[] dat) {
        if (ind != null) ind1 = ind;
        if (dat != null) dat1 = dat;
    }

    public virtual float type {
        get { return typeValue; }
    } // type: 0: base 1: compound

    /// <summary>
    /// Always returns 0. A duration of -1 takes compoundDuration as it stands now, which is 0 for a
    /// base curve, so only compound curves gain from it.
    /// </summary>
    public virtual float setParams(float type, float speed, float amplitude, float duration, float startLevel, float endLevel) {
        this.typeValue = type;
        this.amplitudeValue = amplitude;
        this.speed = speed;
        if (duration == -1f) // -1f == auto duration
        {
            this.durationValue = compoundDuration;
        }
        else {
            this.durationValue = duration;
        }
        this.startLevelValue = startLevel;
        this.endLevelValue = endLevel;
        return 0f;
    }

    public virtual float duration {
        get { return durationValue; }
    }

    public virtual float amplitude {
        get { return amplitudeValue; }
    }

    public virtual float startLevel {
        get { return startLevelValue; }
    }

    public virtual float endLevel {
        get { return endLevelValue; }
    }

    /// <summary>
    /// Adds distance to x and then dispatches on type; x is in the same time units as duration.
    /// </summary>
    public virtual float getValue(float x) {
        x += distance;
        if (type == 0)
            return getValueBase(x);
        if (type == 1)
            return getValueCompaund(x);
        return 0f;
    }

    /// <summary>
    /// Takes x in 0..1. For a base curve it samples the node table directly, with no distance,
    /// levels or amplitude. For a compound curve x is scaled by duration and goes through getValue,
    /// which adds distance.
    /// </summary>
    public virtual float getValue01(float x) {
        if (type == 0)
            return getValue01Base(x);
        if (type == 1)
            return getValue01Compaund(x);
        return 0f;
    }


    /// <summary>
    /// 
    /// </summary>
    /// <param name="x"> time - calculated in seconds.</param>
    /// <returns></returns>
    public virtual float getValueCompaund(float x) {
        float v = 0f;

        // Wraps x into 0..duration by removing whole periods. With duration 4, x=9 gives i=2 and
        // x=1; x=-1 gives i=0, and the negative correction then makes it 3.
        if (noRepeat == 0f) {
            int i = (int)(x / duration);
            x = x - duration * i;
            if (x < 0)
                x += duration;
        }
        else {
            // With noRepeat set, times outside the curve hold the level at that end instead of
            // wrapping. Past this point x is rescaled from this curve's duration to the summed
            // child durations.
            if (x < 0f)
                return startLevel;
            if (x > duration)
                return endLevel;
        }
        // duration: defined curve duration in msecs.

        // the ramp between the levels runs over this curve's whole time, as in getValueBase
        float x01 = x / duration;
        x = x * compoundDuration / duration;
        // now x is shifted relative to real base curve duration

        for (int a = 0; a < wb.Length; a++) {
            // Walks the children in order, subtracting each child's duration until x falls inside
            // one. With children of 2 and 3 and x=3.5, the first is skipped and the second is
            // sampled at 1.5. If x exceeds every child, v stays 0.
            if (x > wb[a].duration) {
                x = x - wb[a].duration;
            }
            else {
                // The child's getValue adds the child's own distance and applies the child's own
                // wrap, levels and amplitude.
                v = wb[a].getValue(x);
                break;
            }
        }
        // The child's result is scaled again by this curve's amplitude.
        v = startLevel + (endLevel - startLevel) * x01 + amplitude * v;
        // unity calculations:
        // w.w = 0.0      : startLevel
        // w.w = 1.0      : endLevel
        // w.w = 0.5      : amplitude  
        return v;
    }

    /// <summary>
    /// convert x from 0..1 to absolute wind time (in seconds).
    /// abs wind time => calc wind. 
    /// </summary>
    /// <param name="x"> in range 0..1.</param>
    /// <returns>return wind level (for unity)</returns>
    public virtual float getValue01Compaund(float x) {
        // Turns 0..1 into curve time before getValue adds distance; for example, 0.5 with duration
        // 6 gives 3.
        x *= duration;
        return getValue(x);
    }

    /// <summary>
    /// convert x to curve time - consider curve duration.
    /// noRepeat - in shader there is global param which is 0.0=repeat or 1.0=no-repeat
    /// </summary>
    /// <param name="x"></param>
    /// <returns></returns>
    public virtual float getValueBase(float x) {
        // Wraps x into 0..duration, normalises it to 0..1, and returns the straight ramp from
        // startLevel to endLevel plus amplitude times the node table. A negative x such as -5 with
        // duration 4 gives i=-1 and x=-1, then 3. With levels 0 and 1, amplitude 2, and the table
        // worth 0.5 at x 0.25, the result is 0.25 + 1 = 1.25.
        if (noRepeat == 0f) {
            int i = (int)(x / duration);
            x = x - duration * i;
            if (x < 0)
                x += duration;
        }
        else {
            // With noRepeat set, times before 0 or past duration return the level at that end
            // without using the table.
            if (x < 0f)
                return startLevel;
            if (x > duration)
                return endLevel;
        }
        // duration: defined curve duration in msecs.
        x = x / duration;
        // now x [0..1] iz shifted relative to real base curve duration
        float v = startLevel + (endLevel - startLevel) * x + amplitude * getValue01Base(x);
        // unity calculations:
        // w.w = 0.0      : startLevel
        // w.w = 1.0      : endLevel
        // w.w = 0.5      : amplitude  
        return v;
    }
    /// <summary>
    /// calc function from node data- "LINEAR" type
    /// </summary>
    /// <param name="x">in range 0..1</param>
    /// <returns></returns>
    public virtual float getValue01Base(float x) {
        // Linear interpolation over the node table. Below the first node and at or above the last
        // node, the end values are held.
        float s = ind1[0];
        float e = ind1[ind1.Length - 1];
        if (x < s) {
            return dat1[0];
        }
        // Using >= returns the last value at x=1 directly, because the loop below only handles x
        // strictly below a node.
        if (x >= e) // == is important for x=1 !!!
        {
            return dat1[dat1.Length - 1];
        }
        // note x: 0..1

        float v = s;
        // Finds the first node above x and interpolates from the node before it. With ind
        // {0,0.5,1} and dat {0,1,0}, x=0.25 gives dy=2 and v=0.5, and x=0.75 gives dy=-2 and
        // v=0.5. The first pass never matches because x is already at least ind1[0], so a-1 stays
        // in range.
        for (int a = 0; a < ind1.Length; a++) {
            if (x < ind1[a]) {
                float dy = (dat1[a] - dat1[a - 1]) / (ind1[a] - ind1[a - 1]);
                v = dat1[a - 1] + (x - ind1[a - 1]) * dy;
                return v;

            }
        }
        return v;
    }

    /// load as curve
    public static WindCurve load(string path, string name, float speed, float amplitude, float duration, float startLevel, float endLevel, float dist, float repeatFlag) {
        // Same as the seven-argument load, then sets noRepeat and distance; a failed load passes
        // null through.
        WindCurve wc = load(path, name, speed, amplitude, duration, startLevel, endLevel);
        if (wc == null)
            return wc;
        wc.noRepeat = repeatFlag;
        wc.distance = dist;
        return wc;
    }

    public static WindCurve load(string path, string name, float speed, float amplitude, float duration, float startLevel, float endLevel) {
        float[] x = null;
        float[] ind = null, dat = null;
        string[] s = null;
        ArrayList arr = new ArrayList();
        if (Context.debugFlag) Debug.Log("WindCurve: load start path=" + path + " name=" + name);
        // The lines of the curve file; the first holds the type number, 0 for base or 1 for
        // compound.
        s = readWindData(path, name);
        // 1 - load float type
        if (s == null) {
            if (Context.debugFlag) Debug.Log("WindCurve: load failed for path=" + path + " name=" + name);
            return null;
        }
        bool ok = true;
        x = loadNumbers(s[0]);
        if (x == null)
            return null;
        if (x.Length == 0)
            return null;
        // A base curve file holds the node positions on its second line and the node values on its
        // third.
        if (x[0] == 0f) // base curve
        {
            ind = loadNumbers(s[1]);
            dat = loadNumbers(s[2]);
            if (ind == null) {
                if (Context.debugFlag) Debug.Log("err 1");
                return null;
            }
            if (dat == null) {
                if (Context.debugFlag) Debug.Log("err 2");
                return null;
            }
            // Rejects tables that are empty or of unequal length, or whose nodes do not start at 0
            // and end at 1, so the node table always spans 0..1 exactly.
            if (ind.Length == 0 || dat.Length == 0 || ind.Length != dat.Length)
                ok = false;

            if (ind[0] != 0f || ind[ind.Length - 1] != 1f)
                ok = false;
            if (!ok) {
                if (Context.debugFlag) Debug.Log("err 3");
                return null;
            }
            WindCurve wb = new WindCurve();
            wb.name = name;
            wb.setCurve(ind, dat);
            // Speed, amplitude, duration and levels come from the caller, not from the file.
            wb.setParams(0, speed, amplitude, duration, startLevel, endLevel);
            return wb;
        }
        // Each later line of a compound file reads curveName amplitude duration startLevel
        // endLevel, for example gust 0.5 2 0 1. Each child is loaded from the same path with speed
        // 0. Lines without a space, lines without exactly four numbers, and children that fail to
        // load are left out.
        if (x[0] == 1f) // compound curve
        {
            for (int i = 1; i < s.Length; i++) {
                s[i] = s[i].Trim();
                int sp = s[i].IndexOf(" ");
                if (sp > 0) {
                    string st = s[i].Substring(0, sp);
                    string st1 = s[i].Substring(sp);
                    ind = loadNumbers(st1);
                    if (ind.Length == 4) {
                        // Recursive load, so a child may itself be a compound curve.
                        WindCurve wx = WindCurve.load(path, st, 0, ind[0], ind[1], ind[2], ind[3]);
                        if (wx != null)
                            arr.Add(wx);
                        else {
                        } // can't load base curve - skip adding
                    }

                }
            }
            // The compound is built only if at least one child loaded; otherwise the method falls
            // through to null.
            if (arr.Count > 0) // at least one ok- add
            {
                WindCurve[] c3 = new WindCurve[arr.Count];
                for (int i = 0; i < arr.Count; i++) {
                    c3[i] = (WindCurve)arr[i];
                }
                WindCurve wc = new WindCurve();
                wc.name = name;
                // baseCurves is assigned before setParams so that a duration of -1 picks up the
                // summed child durations.
                wc.baseCurves = c3;
                wc.setParams(1, speed, amplitude, duration, startLevel, endLevel);
                return wc;
            }
        }
        // Reached for a type number other than 0 or 1, or for a compound file with no usable
        // children.
        return null;
    }

    /// <summary>
    /// load script definition - parse the top comment block in script files
    /// </summary>
    /// <param name="path"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    public static string[] getScriptDesc(string path, string name) {
        // Returns the lines between the >desc and <desc markers of name.sc, or null when the file
        // or the block is missing or empty.
        WindCurve.debugWriteLn("WindCurve: loadScriptDesc: Start loading wind script file=" + name);
        string[] s = null;
        s = readWindData(path, name + ".sc");
        if (s == null) {
            WindCurve.debugWriteLn("WindCurve: loadScriptDesc: file not found: " + path + @"\" + name + ".sc");
            return null;
        }

        return getLines(">desc", "<desc", s);
    }

    /// <summary>
    /// Returns the text after the first space on the first line of name.sc that starts with
    /// &gt;name.
    /// </summary>
    public static string getScriptName(string path, string name) {
        WindCurve.debugWriteLn("WindCurve: loadScriptName: Start loading wind script file=" + name);
        string[] s = null;
        s = readWindData(path, name + ".sc");
        if (s == null) {
            WindCurve.debugWriteLn("WindCurve: loadScriptDesc: file not found: " + path + @"\" + name + ".sc");
            return null;
        }
        return getParams(">name", s);
    }

    /// <summary>
    /// Builds a WindScript from name.sc. Counting lines after readWindData drops whole-line
    /// comments (blank lines still count), the file must have &gt;script, &gt;name and &gt;desc on
    /// its first three lines. It then needs a &lt;desc, and a &gt;windef ... &lt;windef block with
    /// at least one line inside.
    /// </summary>
    public static WindScript loadScript(string path, string name) {
        WindScript ws = null;
        string[] s = null;
        ArrayList arr = new ArrayList();

        s = readWindData(path, name + ".sc");
        if (s == null) {
            debugWriteLn("WindCurve: loadScript: file not found: " + path + @"\" + name + ".sc");
            return null;
        }
        int idxScript = -1;
        int idxName = -1;
        int idxDescBeg = -1;
        int idxDescEnd = -1;
        int idxWindDefBeg = -1;
        int idxWindDefEnd = -1;

        // Records the last line that starts with each marker; matching is by prefix, so a line
        // starting with >description also sets idxDescBeg.
        for (int i = 0; i < s.Length; i++) {
            if (Context.debugFlag) Debug.Log(i + ":" + s[i]);
            if (s[i].IndexOf(">script") == 0)
                idxScript = i;
            if (s[i].IndexOf(">name") == 0)
                idxName = i;

            if (s[i].IndexOf(">desc") == 0)
                idxDescBeg = i;
            if (s[i].IndexOf("<desc") == 0)
                idxDescEnd = i;

            if (s[i].IndexOf(">windef") == 0)
                idxWindDefBeg = i;
            if (s[i].IndexOf("<windef") == 0)
                idxWindDefEnd = i;
        }

        if (idxScript != 0) {
            debugWriteLn("WindCurve: loadScript: script keyword missing");
            return null;
        }
        if (idxName != 1) {
            debugWriteLn("WindCurve: loadScript: name keyword missing");
            return null;
        }
        if (idxDescBeg != 2) {
            debugWriteLn("WindCurve: loadScript: desc keyword missing" + idxDescBeg);
            return null;
        }
        if (idxDescEnd < idxDescBeg + 1) {
            debugWriteLn("WindCurve: loadScript: desc end keyword missing");
            return null;
        }

        if (idxWindDefBeg < 1) {
            debugWriteLn("WindCurve: loadScript: winDef keyword missing");
            return null;
        }
        if (idxWindDefEnd <= idxWindDefBeg + 1) {
            debugWriteLn("WindCurve: loadScript: winDef end keyword missing");
            return null;
        }

        // parse the top comment block for meaningful text
        string name1 = s[idxName].Substring(s[idxName].IndexOf(" ") + 1);
        // name1 is the >name line after its first space; with no space, IndexOf gives -1 and the
        // whole line, marker included, is kept.
        name1 = name1.Trim();

        string[] desc = null;
        // Takes the lines strictly between >desc and <desc; when the two markers are adjacent,
        // desc stays null.
        int d = idxDescEnd - idxDescBeg - 1;
        if (d > 0) {
            desc = new string[d];
            for (int i = 0; i < d; i++) {
                desc[i] = s[idxDescBeg + i + 1];
            }
        }

        // wind definitions - one per line
        string[] windDefs = null;
        // Each definition line reads defName followed by numbers, for example gale 1.5 0 90 0. The
        // first word names the .df file, and the numbers go to loadWindDef as the speed and
        // rotation overrides. Definitions that fail to load are skipped.
        d = idxWindDefEnd - idxWindDefBeg - 1;
        if (d > 0) {
            ArrayList arr1 = new ArrayList();
            windDefs = new string[d];
            for (int i = 0; i < d; i++) {
                windDefs[i] = s[idxWindDefBeg + i + 1].Trim();
                debugWriteLn("===>" + windDefs[i]);
                string st = getCmd(windDefs[i]);
                debugWriteLn("===>" + st);
                float[] p = getNumParams(st, windDefs[i]);
                WindDef wd = loadWindDef(path, st, p);
                if (wd != null)
                    arr1.Add(wd);

            }

            if (arr1.Count > 0) // at least one ok- add
            {
                ws = new WindScript();
                ws.name = name1;
                ws.description = desc;
                ws.winDef = new WindDef[arr1.Count];
                for (int i = 0; i < arr1.Count; i++) {
                    ws.winDef[i] = (WindDef)arr1[i];
                }
                return ws;
            }
        }
        // When no definition loaded, a script holding only name and description is still returned
        // if a description exists, with winDef left null.
        if (desc != null) {
            ws = new WindScript();
            ws.name = name1;
            ws.description = desc;
        }
        return ws;
    }

    /// <summary>
    /// Builds a WindDef from name.df. Each channel has a header line such as &gt;windGen 1.5
    /// carrying its numbers, followed by curve lines up to a closing &lt;windGen. &gt;rotation and
    /// &gt;position give three numbers each, and missing ones are padded with 0.
    /// </summary>
    public static WindDef loadWindDef(string path, string name, float[] @params) {
        WindCurve.debugWriteLn("WindCurve: loadWindDef: Start loading wind definition file=" + name);
        string[] s = null;
        ArrayList arr = new ArrayList();

        s = readWindData(path, name + ".df");
        if (s == null) {
            WindCurve.debugWriteLn("WindCurve: loadWindDef: no lines read");
            return null;
        }

        // load windRotation >rotation
        float[] rotation = getNumParams(">rotation", s);
        if (rotation == null || rotation.Length != 3) {
            WindCurve.debugWriteLn("WindCurve: loadWindDef: >rotation x y z missing " + (rotation == null ? 0 : rotation.Length));
        }
        rotation = WindCurve.expandNumbers(3, rotation);
        // Overrides from the script line: params[0] is used below as winGenSpeed, and params[1..3]
        // replace the rotation angles in degrees.
        if (@params != null) {
            if (@params.Length > 1)
                rotation[0] = @params[1];
            if (@params.Length > 2)
                rotation[1] = @params[2];
            if (@params.Length > 3)
                rotation[2] = @params[3];
        }


        // load windPossition >position
        float[] pos = getNumParams(">position", s);
        if (pos == null || pos.Length != 3) {
            WindCurve.debugWriteLn("WindCurve: loadWindDef: >pos x y z missing " + (pos == null ? 0 : pos.Length));
        }
        pos = WindCurve.expandNumbers(3, pos);

        // load windGen
        float[] winGen = getNumParams(">windGen", s);
        // getNumParams takes the first line starting with a key, while getLines below uses the
        // last, so duplicate headers can take numbers and curves from different blocks.
        float[] winMask = getNumParams(">windMask", s);
        float[] winDist = getNumParams(">windDist", s);
        float[] winVer = getNumParams(">windVer", s);
        float[] winHor = getNumParams(">windHor", s);

        // load curves
        string[] winGenCurveDesc = getLines(">windGen", "<windGen", s);
        string[] winMaskCurveDesc = getLines(">windMask", "<windMask", s);
        string[] winDistCurveDesc = getLines(">windDist", "<windDist", s);
        string[] winVerCurveDesc = getLines(">windVer", "<windVer", s);
        string[] winHorCurveDesc = getLines(">windHor", "<windHor", s);

        // winGen needs one number (its speed). winDist needs one (its scale), and winVer and
        // winHor need two (degree and clip), but only when their curve block exists. winMask takes
        // no numbers.
        if (winGen == null || winGen.Length < 1) {
            WindCurve.debugWriteLn("WindCurve: loadWindDef: winGen <1 params");
            return null;
        }
        if (winDistCurveDesc != null && (winDist == null || winDist.Length < 1)) {
            WindCurve.debugWriteLn("WindCurve: loadWindDef: winDist <1 params");
            return null;
        }
        if (winVerCurveDesc != null && (winVer == null || winVer.Length < 2)) {
            WindCurve.debugWriteLn("WindCurve: loadWindDef: winVert <2 params");
            return null;
        }
        if (winHorCurveDesc != null && (winHor == null || winHor.Length < 2)) {
            WindCurve.debugWriteLn("WindCurve: loadWindDef: winHor <2 params");
            return null;
        }

        // all data ready
        if (winGenCurveDesc != null) {

            // parse line to obtain wind definition
            WindDef wd = new WindDef();
            wd.name = name;
            // Degrees become radians and z is negated, so 90 gives 1.5708; WindDef.print undoes
            // this conversion.
            wd.windRotVec = new Vector3(rotation[0] / 180f * Mathf.PI, rotation[1] / 180f * Mathf.PI, -rotation[2] / 180f * Mathf.PI);
            wd.windPos = new Vector3(pos[0], pos[1], pos[2]);

            // A channel whose block is absent, or whose curves all fail to load, gets null.
            wd.winGen = WindCurve.loadFromStrings(path, winGenCurveDesc);
            wd.winMask = WindCurve.loadFromStrings(path, winMaskCurveDesc);
            wd.winDist = WindCurve.loadFromStrings(path, winDistCurveDesc);
            wd.winVer = WindCurve.loadFromStrings(path, winVerCurveDesc);
            wd.winHor = WindCurve.loadFromStrings(path, winHorCurveDesc);
            if (wd.winGen != null)
                WindCurve.debugWriteLn("*************************** wdef.winGen is NOT NULL");
            if (winGenCurveDesc != null) {
                WindCurve.debugWriteLn("***************************winGen is NOT NULL");
                // A speed from the script line overrides the one in the .df header.
                if (@params != null)
                    wd.winGenSpeed = @params[0];
                else
                    wd.winGenSpeed = winGen[0];
            }
            if (winDistCurveDesc != null)
                wd.winDistScale = winDist[0];
            if (winVerCurveDesc != null)
                wd.winVerDeg = winVer[0];
            if (winVerCurveDesc != null)
                wd.winVerClip = winVer[1];
            if (winHorCurveDesc != null)
                wd.winHorDeg = winHor[0];
            if (winHorCurveDesc != null)
                wd.winHorClip = winHor[1];

            WindCurve.debugWriteLn("WindCurve: loadWindDef: Loaded wind definition file=" + name + ".txt");

            return wd;
        }
        else {
            WindCurve.debugWriteLn("WindCurve: loadWindDef: *** Failed to load wind definition file=" + name + ".txt");
        }
        return null;
    }// load a set of wind curves from a set of strings containing names+params(7) - used for wind definition

    /// <summary>
    /// Each line reads curveName speed amplitude duration startLevel endLevel distance repeatFlag.
    /// Missing numbers are padded with 0 and extras dropped, and the values go to the nine-argument
    /// load. Curves that fail to load are skipped, and null is returned when none load.
    /// </summary>
    private static WindCurve[] loadFromStrings(string path, string[] cmd) {
        if (cmd == null)
            return null;
        ArrayList arr = new ArrayList();

        for (int i = 0; i < cmd.Length; i++) {
            // spliting cmd here.	
            string st = getCmd(cmd[i]);
            float[] x = getNumParams(st, cmd[i]);
            x = WindCurve.expandNumbers(7, x);

            if (x == null || x.Length < 5) {
                WindCurve.debugWriteLn("WindCurve: loadFromStrings: params<4 line=" + cmd[i]);
                return null;
            }
            else
                WindCurve.debugWriteLn("WindCurve: loadFromStrings: " + st + " " + x[0] + " " + x[0] + " " + x[2] + " " + x[3] + " " + x[4] + " " + x[5] + " " + x[6]);

            WindCurve wx = WindCurve.load(path, st, x[0], x[1], x[2], x[3], x[4], x[5], x[6]);
            if (wx != null)
                arr.Add(wx);
        }



        if (arr.Count == 0)
            return null;


        WindCurve[] v = new WindCurve[arr.Count];
        for (int i = 0; i < arr.Count; i++) {
            v[i] = (WindCurve)arr[i];
        }
        return v;

    }
    /// <summary>
    /// readout first part of the command. Stop at space first met.
    /// </summary>
    /// <param name="s">
    /// A <see cref="System.String"/>
    /// </param>
    /// <returns>
    /// A <see cref="System.String"/>
    /// </returns>
    private static string getCmd(string s) {
        // Returns the text up to the first space, or the whole string when it has none; a null
        // input throws inside the try and yields null.
        try {
            if (s.IndexOf(" ") == -1)
                return s;
            s = s.Substring(0, s.IndexOf(" ")).Trim();
            return s;
        }
        catch (Exception) {
        }
        return null;
    }
    /// <summary>
    /// load command;  key1..key2..
    /// </summary>
    public static float[] getNumParams(string key, string line) {
        // The line must start exactly with the key, with no leading space. The numbers are
        // everything after the first space, and a line with no space yields null.
        if (line.IndexOf(key) == 0) {
            string s = line;
            s = s.Trim();
            if (s.IndexOf(" ") == -1)
                return null;
            s = s.Substring(s.IndexOf(" ") + 1);
            s = s.Trim();
            return loadNumbers(s);
        }

        return null;
    }

    private static string getParams(string key, string[] lines) {
        // The first matching line wins; with no space in the line, IndexOf gives -1 and the whole
        // trimmed line is returned.
        for (int i = 0; i < lines.Length; i++) {
            if (lines[i].IndexOf(key) == 0) {
                string s = lines[i];
                s = s.Trim();
                s = s.Substring(s.IndexOf(" ") + 1);
                s = s.Trim();
                return s;
            }
        }
        return null;
    }

    private static float[] getNumParams(string key, string[] lines) {
        // The first matching line wins; the text after its first space goes to loadNumbers, so a
        // header with no numbers gives null.
        for (int i = 0; i < lines.Length; i++) {
            if (lines[i].IndexOf(key) == 0) {
                string s = lines[i];
                s = s.Trim();
                s = s.Substring(s.IndexOf(" ") + 1);
                s = s.Trim();
                return loadNumbers(s);
            }
        }
        return null;
    }

    /// <summary>
    /// check start line and end line in lines[] and select data between them
    /// </summary>
    /// <param name="key1"></param>
    /// <param name="key2"></param>
    /// <param name="lines"></param>
    /// <returns></returns>
    private static string[] getLines(string key1, string key2, string[] lines) {
        int idx1 = -1;
        int idx2 = -1;
        for (int i = 0; i < lines.Length; i++) {
            if (lines[i].IndexOf(key1) == 0)
                idx1 = i;
            if (lines[i].IndexOf(key2) == 0)
                idx2 = i;
        }

        if (idx1 < 0)
            return null;

        int d = idx2 - idx1 - 1;
        if (d > 0) {
            string[] sx = new string[d];
            for (int i = 0; i < d; i++) {
                sx[i] = lines[idx1 + i + 1];
            }
            return sx;
        }
        return null;

    }

    /// <summary>
    /// fills the given size with 0 if loaded floats is less than X;
    /// </summary>
    /// <param name="num"></param>
    /// <param name="f"></param>
    /// <returns></returns>
    public static float[] expandNumbers(int num, float[] f) {
        // Returns a new array of exactly num entries: num 3 with {5} gives {5,0,0}, and with
        // {1,2,3,4} gives {1,2,3}. A num of 0 or below becomes 100, and a null or empty input
        // gives all zeros.
        if (num <= 0)
            num = 100;
        float[] x = new float[num];
        for (int i = 0; i < num; i++) {
            x[i] = 0;
        }
        if (f == null || f.Length == 0)
            return x;
        for (int i = 0; i < num && i < f.Length; i++) {
            x[i] = f[i];
        }
        return x;
    }

    public static float[] loadNumbers(string s) {
        float[] f = null;
        ArrayList arr = new ArrayList();
        try {
            // Text from // onward is dropped, and a line that starts with // yields no numbers;
            // the rest is split on spaces and commas, with empty pieces removed.
            string r = s.Trim();
            if (r.Length != 0) {
                int idx = r.IndexOf(@"//");
                if (idx != 0) {
                    if (idx > 0)
                        r = r.Substring(0, idx);

                    char[] c = new char[2] { ' ', ',' };
                    string[] y = r.Split(c, StringSplitOptions.RemoveEmptyEntries);
                    if (y != null) {
                        for (int i = 0; i < y.Length; i++) {
                            arr.Insert(i, y[i]);
                        }
                    }
                }
            }
        }
        catch (Exception) {
        }
        // Returns null when no tokens were found, so callers treat null as no numbers; otherwise
        // there is one float per token.
        int l = arr.Count;
        if (l == 0) {
            f = null;
            return null;
        }
        f = new float[l];
        for (int i = 0; i < l; i++) {
            string x = (string)arr[i];
            f[i] = 0f;
            try {
                // A trailing f is stripped so that 0.5f parses, and float.Parse reads a dot as the
                // decimal point in any culture; a token that fails to parse stays 0. For example, "0,
                // 0.5f 1" gives {0, 0.5, 1}.
                if (x.EndsWith("f"))
                    x = x.Substring(0, x.Length - 1);
                f[i] = float.Parse(x, CultureInfo.InvariantCulture);
            }
            catch (Exception) {
            }
        }
        return f;
    }

    public static string[] readWindData(string path, string name) {
        // Loads a TextAsset from Resources at path/name and returns null when it is missing or has
        // no lines.
        string fileName = path + "/" + name;
        System.Collections.Generic.List<string> arr = new System.Collections.Generic.List<string>();

        TextAsset ta = (TextAsset)Resources.Load(fileName, typeof(TextAsset));
        if (ta == null) {
            if (Context.debugFlag) Debug.Log("**** readWindData - file not found: " + fileName);
            return null;
        }
        StringReader reader = new StringReader(ta.text);
        if (reader == null)
            return null;
        string line;
        while ((line = reader.ReadLine()) != null) {

            // Every line is trimmed; lines starting with // are dropped, and a later // cuts off
            // the rest of the line. Blank lines are kept, so they count toward the fixed line
            // positions loadScript requires.
            line = line.Trim();
            if (line.IndexOf("//") == 0) {
                continue;
            }
            else {
                if (line.IndexOf("//") > 0)
                    line = line.Substring(0, line.IndexOf("//"));
                arr.Add(line);
            }
        }
        if (arr.Count == 0)
            return null;
        return arr.ToArray();
    }

    /// <summary>
    /// Recursive dump in which a compound curve prints each child with three more spaces of prefix;
    /// the text goes through the static line buffer.
    /// </summary>
    public virtual void print(string s) {
        if (s == null)
            s = string.Empty;
        WindCurve.debugWriteLn(s + " WindCurve name=" + name + " type=" + type + " spd=" + speed + " amp=" + amplitude + " dur=" + duration + " sl=" + startLevel + " el=" + endLevel + " dist=" + distance + " noRepeat=" + noRepeat);
        if (type == 0f) {
            WindCurve.debugWrite(s + " ind=");
            for (int i = 0; i < ind1.Length; i++) {
                WindCurve.debugWrite(ind1[i] + " ");
            }
            WindCurve.debugWriteLn(string.Empty);
            WindCurve.debugWrite(s + " dat=");
            for (int i = 0; i < dat1.Length; i++) {
                WindCurve.debugWrite(dat1[i] + " ");
            }
            WindCurve.debugWriteLn(string.Empty);

        }
        else if (type == 1f) {
            for (int i = 0; i < wb.Length; i++) {
                wb[i].print(s + "   ");
            }
        }
        else {
            WindCurve.debugWriteLn(s + " Error: wrong type");
        }
    }

    private static void Main(string[] args) {
    }

    /// <summary>
    /// Loads script1 from the wind resource folder and prints it.
    /// </summary>
    public virtual void loadTest() {
        WindScript ws = loadScript("wind","script1");
        debugWriteLn("ws LOADED ==================");
        ws.print();
    }


    private static string line = null; // to allow print not directly to console- it just accumulates
    //in static string line; and then we can print it later on unity.

    private static void debugWrite(string s) {
        // Appends s to the static buffer; debugWriteLn joins the buffer with its argument and then
        // empties it.
        if (line == null)
            line = s;
        else
            line = line + s;
    }

    private static void debugWriteLn(string s) {
        if (line != null) {
            s = line + s;
            line = null;
        }
    }
}
