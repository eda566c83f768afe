/*
 * Edits a property's enumeration as multi-line text with one entry per line. LoadedCommand turns
 * the stored comma list into lines. ShowNumCmd adds or strips "n、" prefixes through NumDel. UpCmd
 * and DownCmd swap the caret line with a neighbour through Move. SaveCommand strips prefixes and
 * blank lines, rejoins the entries with commas and writes PROPINFO.ValueEnum for _pid. After a
 * save it raises RefreshEvent with _cid and closes the window. The opener must set TxtValue, _pid
 * and _cid before the window loads, and IsShowNum must always describe the current text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using Smart3dStyles.Dialog;

namespace PropertyCardV2
{
    /// <summary>
    /// 枚举值类型属性
    /// </summary>
    class EditViewModel : ViewModelBase
    {
        /// <summary>
        /// Matches a leading run of digits followed by "、", which is the numbering prefix, for
        /// example "12、Steel".
        /// </summary>
        private string regular = @"^\d{1,}、";
        private Smart3dDialogCoordinator _coordinator = Smart3dDialogCoordinator.Instance;

        public event PropRefreshEventHandler RefreshEvent;

        private void RefreshMethod()
        {
            if (RefreshEvent != null) RefreshEvent(_cid);
        }

        ///<summary>
        ///去枚举数字
        ///</summary>
        string[] NumDel(string[] list)
        {
            // Changes the array in place and returns it. When numbering is on, every entry is
            // renumbered by position, so ["5、A","B"] becomes ["1、A","2、B"]; when it is off, an
            // existing prefix is dropped, so "5、A" becomes "A".
            if (IsShowNum)
            {
                for (int i = 0; i < list.Length; i++)  //修改数字
                {
                    if (Regex.IsMatch(list[i], regular))
                    {
                        // Remove keeps the "、" itself, so only the old digits are replaced.
                        list[i] = (i + 1) + list[i].Remove(0, list[i].IndexOf("、"));
                    }
                    else
                        list[i] = (i + 1) + "、" + list[i];
                }
            }
            else
            {
                //去除数字
                for (int i = 0; i < list.Length; i++)  
                {
                   if (Regex.IsMatch(list[i], regular))
                   {
                       // The +1 also drops the "、".
                       list[i] = list[i].Remove(0, list[i].IndexOf("、")+1);
                   }
                }
            }
            return list;
        }

        ///<summary>
        ///合并枚举
        ///</summary>
        string Recombine(string[] list)
        {
            // Joins the entries with CRLF and cuts the final separator. Input from Regex.Split
            // always has at least one element, so the buffer is never empty here.
            StringBuilder sb = new StringBuilder();
            foreach (string s in list)
            {
                sb.Append(s+"\r\n");
            }
            sb.Remove(sb.Length-2,2);
            return sb.ToString();
        }

        private void Move(TextBox txt,bool isUp)
        {
           // Works on the line holding the caret; the first line cannot move up and the last line
           // cannot move down.
           int firstindex = txt.SelectionStart;
           int firstline = txt.GetLineIndexFromCharacterIndex(firstindex);
           if (isUp)
           {
               if (firstline == 0)
               {
                   return;
               }
           }
           else
           {
               if (firstline == txt.LineCount - 1)
               {
                   return;
               }
           }
           
           // GetLineText includes the line break, which is why the swapped texts are trimmed
           // before they are stored.
           string firstline_text = txt.GetLineText(firstline);
           string adjacent_text = isUp? txt.GetLineText(firstline - 1):txt.GetLineText(firstline+1);
           string temp;//当前行
            
            //字符串去除数字重新拼接
           if (IsShowNum)
           {
               // With numbering on, only the text after "、" is swapped, so each line keeps its own
               // number. For example, moving "2、B" up past "1、A" gives "1、B" and "2、A".
               temp = firstline_text.Substring(0,firstline_text.IndexOf("、")) + adjacent_text.Remove(0, adjacent_text.IndexOf("、"));
               adjacent_text = adjacent_text.Substring(0, adjacent_text.IndexOf("、")) + firstline_text.Remove(0, firstline_text.IndexOf("、"));
           }
           else
           {
               temp = adjacent_text;
               adjacent_text = firstline_text;
           }
            //替换相邻两行  
           string[] _tempdata = Regex.Split(TxtValue, "\r\n", RegexOptions.IgnoreCase);
           if (isUp)
           {
               _tempdata[firstline - 1] = adjacent_text.TrimEnd();
           }
           else
           {
               _tempdata[firstline + 1] = adjacent_text.TrimEnd();
           }
           _tempdata[firstline] = temp.TrimEnd();
            //合并数组
           TxtValue = Recombine(_tempdata);

           // Selects the moved entry at its new line and scrolls to it. Because the next Move
           // reads SelectionStart, repeated clicks keep moving the same entry.
           int start = isUp? txt.GetCharacterIndexFromLineIndex(firstline - 1):txt.GetCharacterIndexFromLineIndex(firstline + 1);
           int length = isUp? txt.GetLineLength(firstline - 1):txt.GetLineLength(firstline + 1);

           txt.Select(start, length);//选中交换的那一行
           if (isUp)
           {
               txt.ScrollToLine(firstline - 1);
           }
           else
           {
               txt.ScrollToLine(firstline + 1);
           }
        }


        #region 属性
        /// <summary>
        /// Set by the opener: _pid picks the PROPINFO row that is updated, and _cid is passed to
        /// RefreshEvent after a successful save.
        /// </summary>
        public int _cid;
        public int _pid;

        /// <summary>
        /// NumDel and Move both branch on this flag, so it has to match whether the text currently
        /// carries prefixes.
        /// </summary>
        private bool  _isShowNum; //显示数字
        public bool IsShowNum
        {
            get { return _isShowNum; }
            set
            {
                 _isShowNum=value;
                 RaisePropertyChanged("IsShowNum");
            }
        }
        private string _txtValue;
        public string TxtValue
        {
            get { return _txtValue; }
            set 
            {
                _txtValue = value;
                RaisePropertyChanged("TxtValue");
            }
        }
        #endregion

        #region 命令
        /// <summary>
        /// Each read returns a new DelegateManager around the same lambda.
        /// </summary>
        public ICommand LoadedCommand
        {
            get
            {
                return new DelegateManager(obj =>
                {
                    // Turns the stored value into lines: full-width commas become commas, outer
                    // commas are trimmed and each comma becomes a line break. For example, "A，B,"
                    // becomes "A" and "B" on two lines.
                    TxtValue = TxtValue.Replace("，", ",").Trim(',').Replace(",", "\r\n");
                });
            }
        }
        public ICommand SaveCommand
        {
            get
            {
                return new DelegateManager(obj =>
                {
                    string newStr = TxtValue.Trim();
                    List<string> lst;
                    if (IsShowNum)
                    {
                        // Turning the flag off first makes NumDel strip the numbers instead of
                        // renumbering, so numbers are never saved; it is turned back on because
                        // the text keeps its numbers if the save fails.
                        IsShowNum = false;
                        lst = NumDel(Regex.Split(newStr, "\r\n")).ToList();
                        IsShowNum = true;
                    }
                    else
                    {
                        lst = Regex.Split(newStr, "\r\n").ToList();
                    }
                    
                    // The count is taken first, and then each pass removes the first remaining
                    // blank or whitespace entry, so exactly those entries go.
                    int count = lst.Where(x => string.IsNullOrWhiteSpace(x)).Count();
                    for (int i = 0; i < count; i++)
                    {
                        lst.Remove(lst.Where(x => string.IsNullOrWhiteSpace(x)).First());
                    }
                    StringBuilder sb=new StringBuilder();
                    foreach (string s in lst)
            	    {
                        // Each entry is trimmed of spaces and commas before it is comma-joined;
                        // for example, entries "A" and " B，" give "A,B".
                        sb.Append(s.Replace("，", ",").Trim().Trim(',') + ",");
                    }
                    if (sb.Length > 0)
                        sb=sb.Remove(sb.Length-1,1);
                    string _ValueEnum = sb.ToString().Replace("，", ",").Trim(',');
                    // Single quotes are doubled to fit inside the SQL string literal.
                    string  update=string.Format("update PROPINFO set ValueEnum='{0}' where PID={1}",_ValueEnum.Replace("'", "''"),_pid);
                    int row = SqLiteHelper.GetExecuteResult(update);
                    // Success means at least one row changed; GetExecuteResult gives 0 when no row
                    // has this PID and -1 on an error. On success, listeners refresh first and
                    // then the Window passed as the parameter closes; on failure, an error dialog
                    // is shown and the window stays open.
                    if (row > 0)
                    {
                         RefreshMethod();
                         Window win = obj as Window;
                         win.Close(); 
                    }
                    else
                    {
                        _coordinator.MsgErrorBoxAsync(this, "保存枚举值发生错误");
                    }
                });
            }
        }
        public ICommand ShowNumCmd //显示数字
        {
            get
            {
                return new DelegateManager(obj =>
                 {
                     // Empty text is left alone. Otherwise the flag flips first, so NumDel applies
                     // the new state, either adding or stripping prefixes.
                     if (string.IsNullOrEmpty(TxtValue)) return;
                     IsShowNum = !IsShowNum;
                     string[] _tempdata = Regex.Split(TxtValue, "\r\n", RegexOptions.IgnoreCase);
                     TxtValue = Recombine(NumDel(_tempdata));
                 });
            }
        }
        public ICommand UpCmd  //上移
        {
            get
            {
                return new DelegateManager(obj =>
                {
                    // The command parameter must be the editor TextBox.
                    TextBox txt = obj as TextBox;
                    Move(txt, true);
                });
            }
        }
        public ICommand DownCmd //下移
        {
            get
            {
                return new DelegateManager(obj =>
                {
                    TextBox txt = obj as TextBox;
                    Move(txt,false);
                });
            }
        }
        public ICommand SelLineCmd
        {
            get
            {
                return new DelegateManager(obj =>
                {
                     // Selects the whole line that holds the caret, so a click picks one entry;
                     // empty text is ignored.
                     TextBox txt = obj as TextBox;
                     if (string.IsNullOrEmpty(txt.Text)) return ;

                     int firstindex = txt.SelectionStart; 
                     int firstline = txt.GetLineIndexFromCharacterIndex(firstindex); 
                     int start = txt.GetCharacterIndexFromLineIndex(firstline);
                     int length = txt.GetLineLength(firstline);
                     txt.Select(start, length);
                });
            }
        }
        #endregion
    }

}
