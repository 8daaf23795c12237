using UnityEngine;


/// <summary>
/// 文字Tableを管理。
/// </summary>
public class StringTableManager {
    /// <summary>
    /// Read once when the class loads; its name selects the table column.
    /// </summary>
    public static SystemLanguage mLanguage = Application.systemLanguage;
    /// <summary>
    /// 文字テーブル。
    /// </summary>
    public static OOFormArray mForm = null;

    /// <summary>
    /// 文字列を取り出す。
    /// </summary>
    /// <param name="key">0列目に入力されているキー。</param>
    /// <returns>指定したキーで取れた文字列。</returns>
    public static string GetString( object key ) {
        // The table is loaded on the first lookup and reused after that.
        if( mForm == null )
            mForm = OOFormArray.ReadFromResources( "OOForm/Table/StringTable" );
		    return mForm.GetString( mLanguage.ToString(), key );
    }
}
