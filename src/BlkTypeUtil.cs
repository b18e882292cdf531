/*
 * Maps block class names and palette categories to each other through two static tables. One table
 * holds categories with their display-string keys. The other holds block types with a visibility
 * flag, a user level and a category. newBlock turns a stored type name into a live block: it
 * resolves renamed names through the alias table, finds the matching Type and calls BlkBase's
 * generic createBlk for it by reflection. getAllName and getCategory read the same block table to
 * build filtered name lists and category lookups, so the order of entries there is the order
 * callers see.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ProgrammingBlock;
using ObdeMex;

// 基本ブロックタイプについて管理するクラス

namespace ProgrammingBlock
{
    public static class BlockCategoryUtil
    {
        /// <summary>
        /// Pairs one category value with the key for its display name; instances live only in the
        /// blockCategoryInfos table.
        /// </summary>
        private class CLBlockCategoryInfo
        {
            public ENBlockCategory cat;

            /// <summary>
            /// Holds the key exactly as given; reading this field directly skips the conversion
            /// that the idInfo property performs.
            /// </summary>
            public string _idInfo;
            public string idInfo
            {
                get
                {
                    // The conversion runs on every read, not once at construction, so the result
                    // depends on the resources in effect when it is asked for.
                    return CommonSub.convResString(_idInfo);
                }
                set
                {
                    _idInfo = value;
                }
            }

            public CLBlockCategoryInfo(ENBlockCategory cat, string idInfo)
            {
                this.cat = cat;
                // Goes through the property setter, which stores the raw key unchanged.
                this.idInfo = idInfo;
            }
        }


        /// <summary>
        /// Array order is the order getAllCategory returns; getIDInfo uses the first entry whose
        /// category matches.
        /// </summary>
        private static CLBlockCategoryInfo[] blockCategoryInfos =
        {
            new CLBlockCategoryInfo(ENBlockCategory.none, "Res:Str_BlkCategoryName_None"),
            new CLBlockCategoryInfo(ENBlockCategory.ctrl, "Res:Str_BlkCategoryName_Ctrl"),
            new CLBlockCategoryInfo(ENBlockCategory.reg, "Res:Str_BlkCategoryName_Reg"),
            new CLBlockCategoryInfo(ENBlockCategory.ttl, "Res:Str_BlkCategoryName_TTL"),
            new CLBlockCategoryInfo(ENBlockCategory.txt, "Res:Str_BlkCategoryName_Txt"),
            new CLBlockCategoryInfo(ENBlockCategory.sound, "Res:Str_BlkCategoryName_Sound"),
            new CLBlockCategoryInfo(ENBlockCategory.toio, "Res:Str_BlkCategoryName_Toio"),
            new CLBlockCategoryInfo(ENBlockCategory.user, "Res:Str_BlkCategoryName_User"),
        };

        public static string getIDInfo(ENBlockCategory cat)
        {
            // Linear search; a category missing from the table falls through to an empty string.
            for (int ix = 0; ix < blockCategoryInfos.Length; ix++)
            {
                if (blockCategoryInfos[ix].cat == cat)
                {
                    return blockCategoryInfos[ix].idInfo;
                }
            }

            return "";
        }

        public static ENBlockCategory[] getAllCategory()
        {
            int count = blockCategoryInfos.Length;
            // Builds a fresh array on each call, so callers can change it without touching the
            // table.
            ENBlockCategory[] result = new ENBlockCategory[count];

            for (int ix = 0; ix < count; ix++)
            {
                result[ix] = blockCategoryInfos[ix].cat;
            }

            return result;
        }
    }

    // ブロック種類管理
    public static class BlkTypeUtil
    {
        // ブロック生成
        public static BlkBase newBlock(string name, PanelBase panel, ListBlocks list, BlkUserMng mng)
        {
            // Looks up an alias for a block type name that was renamed. With the current table,
            // "BlkNoneSleep" yields "BlkCtrlSleep" and any other name yields an empty string,
            // meaning no alias.
            string getLowerCompatibilityBlkName(string nameOld)
            {
                foreach (STLowerCompatibilityBlkName compNames in lowerCompatibilityBlkNames)
                {
                    if (compNames.nameOld == nameOld)
                    {
                        return compNames.nameNew;
                    }
                }

                return "";
            }

            Type type = null;
            // The user block type is matched before the table search and without alias lookup.
            if (typeof(BlkUser).Name == name)
            {
                // ブロックユーザー
                type = typeof(BlkUser);
            }
            else
            {
                string nameAlt = getLowerCompatibilityBlkName(name);

                // Walks arrayBlkType in order and stops at the first entry whose class name equals
                // either the given name or its alias. Example: a file holding "BlkNoneSleep" fails
                // the exact test on every entry but matches BlkCtrlSleep through the alias.
                foreach (CLBlkType tb in arrayBlkType)
                {
                    if (tb.type.Name == name)
                    {
                        type = tb.type;
                        break;
                    }

                    // The empty-string check keeps a name without an alias from matching anything
                    // through this second test.
                    if (nameAlt != "" && tb.type.Name == nameAlt)
                    {
                        type = tb.type;
                        break;
                    }
                }
            }

            // An unknown name raises CLException with message E1002_BlkNotSupported carrying that
            // name, instead of returning null.
            if (type == null)
            {
                // ブロック種見つからず
                throw new CLException(CommonBlk.convMsgIDToString("E1002_BlkNotSupported", name));
            }

            // createBlk is fetched by name from BlkBase, closed over the found type and invoked
            // with a null target. It must therefore be a static generic method taking panel, list
            // and manager in that order. Its result is cast back to BlkBase.
            return (BlkBase)typeof(BlkBase).GetMethod("createBlk").MakeGenericMethod(type).Invoke(null, new object[] { panel, list, mng });
        }

        /// <summary>
        /// Returns class names in arrayBlkType order after four filters; only the user-level filter
        /// is always applied, and the others depend on the flags.
        /// </summary>
        public static List<string> getAllName(bool excludeBlkUser, bool excludeNonDisp, bool excludeToio)
        {
            List<string> list = new List<string>();

            for (int ix = 0; ix < arrayBlkType.Length; ix++)
            {
                if (excludeBlkUser && (arrayBlkType[ix].type == typeof(BlkUser)))
                {
                    continue;
                }

                if (excludeNonDisp && !arrayBlkType[ix].disp)
                {
                    continue;
                }

                // Entries above the current Settings.userLevel are always dropped. With the
                // default level CUserLevel_Novice (1) every Advanced (2) entry goes, leaving eight
                // names whatever the flags: BlkTTLMove, BlkTTLPos, BlkTTLRotate, BlkRegPlus,
                // BlkRegSubtract, BlkRegMultiply, BlkRegDevide and BlkCtrlLoop.
                if (arrayBlkType[ix].userLevel > Settings.userLevel)
                {
                    continue;
                }

                if (excludeToio && arrayBlkType[ix].category == ENBlockCategory.toio)
                {
                    continue;
                }


                // Only the short class name is stored, the same form that newBlock and getCategory
                // match against.
                list.Add(arrayBlkType[ix].type.Name);
            }

            return list;
        }

        /// <summary>
        /// Matches exact class names only and does not consult aliases, so an old name such as
        /// "BlkNoneSleep" takes the fallback below.
        /// </summary>
        public static ENBlockCategory getCategory(string name)
        {
            for (int ix = 0; ix < arrayBlkType.Length; ix++)
            {
                if (arrayBlkType[ix].type.Name == name)
                {
                    return arrayBlkType[ix].category;
                }
            }

            return ENBlockCategory.ctrl;    // 該当なしの場合は、コントロールに配置
        }








        /// <summary>
        /// One row of the block table: the class, the flags that getAllName filters on, and the
        /// category that getCategory reports.
        /// </summary>
        private class CLBlkType
        {
            public Type type;            // ブロックのタイプ
            public bool disp;          // ユーザが利用可への追加を許すか
            public int userLevel;        // 初級、上級に分ける
            public ENBlockCategory category;       // ブロックのカテゴリ(パレット表示の分類に利用）

            public CLBlkType(Type type, bool disp, int userLevel, ENBlockCategory category)
            {
                this.type = type;
                this.disp = disp;
                this.userLevel = userLevel;
                this.category = category;
            }
        }

        /// <summary>
        /// Type names here are what files store and what newBlock matches, so renaming a block
        /// class breaks older files unless an alias is added to lowerCompatibilityBlkNames.
        /// </summary>
        private static CLBlkType[] arrayBlkType ={
            new CLBlkType(typeof(BlkTTLMove), true, Settings.CUserLevel_Novice, ENBlockCategory.ttl),
            new CLBlkType(typeof(BlkTTLPos), true, Settings.CUserLevel_Novice, ENBlockCategory.ttl),
            new CLBlkType(typeof(BlkTTLRotate), true, Settings.CUserLevel_Novice, ENBlockCategory.ttl),
            new CLBlkType(typeof(BlkTTLAngle), true, Settings.CUserLevel_Advanced, ENBlockCategory.ttl),
            new CLBlkType(typeof(BlkTTLColor), true, Settings.CUserLevel_Advanced, ENBlockCategory.ttl),
            new CLBlkType(typeof(BlkTTLWidth), true, Settings.CUserLevel_Advanced, ENBlockCategory.ttl),
            new CLBlkType(typeof(BlkTTLGetPos), true, Settings.CUserLevel_Advanced, ENBlockCategory.ttl),
            new CLBlkType(typeof(BlkTTLShapeEllipse), true, Settings.CUserLevel_Advanced, ENBlockCategory.ttl),
            new CLBlkType(typeof(BlkTTLShapeEllipseFill), true, Settings.CUserLevel_Advanced, ENBlockCategory.ttl),
            new CLBlkType(typeof(BlkTTLShapeRectangle), true, Settings.CUserLevel_Advanced, ENBlockCategory.ttl),
            new CLBlkType(typeof(BlkTTLShapeRectangleFill), true, Settings.CUserLevel_Advanced, ENBlockCategory.ttl),
            new CLBlkType(typeof(BlkTTLErase), true, Settings.CUserLevel_Advanced, ENBlockCategory.ttl),
            new CLBlkType(typeof(BlkTxtOut), false, Settings.CUserLevel_Advanced, ENBlockCategory.txt),
            new CLBlkType(typeof(BlkTxtOutCR), false, Settings.CUserLevel_Advanced, ENBlockCategory.txt),
            new CLBlkType(typeof(BlkTxtErase), false, Settings.CUserLevel_Advanced, ENBlockCategory.txt),
            new CLBlkType(typeof(BlkRegSet), true, Settings.CUserLevel_Advanced, ENBlockCategory.reg),
            new CLBlkType(typeof(BlkRegPlus), true, Settings.CUserLevel_Novice, ENBlockCategory.reg),
            new CLBlkType(typeof(BlkRegSubtract), true, Settings.CUserLevel_Novice, ENBlockCategory.reg),
            new CLBlkType(typeof(BlkRegMultiply), true, Settings.CUserLevel_Novice, ENBlockCategory.reg),
            new CLBlkType(typeof(BlkRegDevide), true, Settings.CUserLevel_Novice, ENBlockCategory.reg),
            new CLBlkType(typeof(BlkRegModulo), true, Settings.CUserLevel_Advanced, ENBlockCategory.reg),
            new CLBlkType(typeof(BlkRegPower), true, Settings.CUserLevel_Advanced, ENBlockCategory.reg),
            new CLBlkType(typeof(BlkRegSqrt), true, Settings.CUserLevel_Advanced, ENBlockCategory.reg),
            new CLBlkType(typeof(BlkRegRand), true, Settings.CUserLevel_Advanced, ENBlockCategory.reg),
            new CLBlkType(typeof(BlkRegAsk), true, Settings.CUserLevel_Advanced, ENBlockCategory.reg),
            new CLBlkType(typeof(BlkRegReturn), true, Settings.CUserLevel_Advanced, ENBlockCategory.reg),
            new CLBlkType(typeof(BlkNoneNone), false, Settings.CUserLevel_Advanced, ENBlockCategory.none),
            new CLBlkType(typeof(BlkNoneDown), true, Settings.CUserLevel_Advanced, ENBlockCategory.none),
            new CLBlkType(typeof(BlkNoneUp), true, Settings.CUserLevel_Advanced, ENBlockCategory.none),
            new CLBlkType(typeof(BlkNoneRight), true, Settings.CUserLevel_Advanced, ENBlockCategory.none),
            new CLBlkType(typeof(BlkNoneLeft), true, Settings.CUserLevel_Advanced, ENBlockCategory.none),
            new CLBlkType(typeof(BlkCtrlIf), true, Settings.CUserLevel_Advanced, ENBlockCategory.ctrl),
            new CLBlkType(typeof(BlkCtrlKey), false, Settings.CUserLevel_Advanced, ENBlockCategory.ctrl),
            new CLBlkType(typeof(BlkCtrlArrow), true, Settings.CUserLevel_Advanced, ENBlockCategory.ctrl),
            new CLBlkType(typeof(BlkCtrlLoop), true, Settings.CUserLevel_Novice, ENBlockCategory.ctrl),
            new CLBlkType(typeof(BlkCtrlWhile), true, Settings.CUserLevel_Advanced, ENBlockCategory.ctrl),
            new CLBlkType(typeof(BlkCtrlFor), true, Settings.CUserLevel_Advanced, ENBlockCategory.ctrl),
            new CLBlkType(typeof(BlkCtrlSleep), true, Settings.CUserLevel_Advanced, ENBlockCategory.ctrl),
            new CLBlkType(typeof(BlkSoundPlay), true, Settings.CUserLevel_Advanced, ENBlockCategory.sound),
            new CLBlkType(typeof(BlkSoundVolume), true, Settings.CUserLevel_Advanced, ENBlockCategory.sound),
            new CLBlkType(typeof(BlkToioMove), true, Settings.CUserLevel_Advanced, ENBlockCategory.toio),
            new CLBlkType(typeof(BlkToioSound), true, Settings.CUserLevel_Advanced, ENBlockCategory.toio),
            new CLBlkType(typeof(BlkToioLight), true, Settings.CUserLevel_Advanced, ENBlockCategory.toio),
            new CLBlkType(typeof(BlkToioCollision), false, Settings.CUserLevel_Advanced, ENBlockCategory.toio),
            new CLBlkType(typeof(BlkToioButton), true, Settings.CUserLevel_Advanced, ENBlockCategory.toio),
            new CLBlkType(typeof(BlkToioMattPos), true, Settings.CUserLevel_Advanced, ENBlockCategory.toio),
            new CLBlkType(typeof(BlkToioMattMove), true, Settings.CUserLevel_Advanced, ENBlockCategory.toio),
            new CLBlkType(typeof(BlkToioMattRotate), true, Settings.CUserLevel_Advanced, ENBlockCategory.toio),
            new CLBlkType(typeof(BlkToioMattAngle), true, Settings.CUserLevel_Advanced, ENBlockCategory.toio),
            new CLBlkType(typeof(BlkToioMattGetPos), true, Settings.CUserLevel_Advanced, ENBlockCategory.toio),
            new CLBlkType(typeof(BlkUser), false, Settings.CUserLevel_Advanced, ENBlockCategory.user),
        };


        /// <summary>
        /// Links a block type name found in older files to the class name that now replaces it;
        /// newBlock reads these pairs through its local alias lookup.
        /// </summary>
        private struct STLowerCompatibilityBlkName
        {
            public string nameOld;
            public string nameNew;
            public STLowerCompatibilityBlkName(string nameOld, string nameNew)
            {
                this.nameOld = nameOld;
                this.nameNew = nameNew;
            }
        }
        
        // 以前のブロック名
        private static STLowerCompatibilityBlkName[] lowerCompatibilityBlkNames =
        {
            new STLowerCompatibilityBlkName( "BlkNoneSleep", "BlkCtrlSleep"),
        };
    }
}
